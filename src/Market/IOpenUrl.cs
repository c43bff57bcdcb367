using System;

namespace DRARITEC.Market
{
    /// <summary>
    /// A view that asks its owner to open a URL, such as a store page.
    /// </summary>
    public interface IOpenUrl
    {
        event Action<string> OpenUrlCallback;
    }
}
