using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Common
{
    /// <summary>
    /// Puts an object under a parent transform; resolved by name ("SimpleAttacher", "UIAttacher").
    /// </summary>
    public interface IAttacher
    {
        void AttachTo(Transform parentTransform);
    }
}
