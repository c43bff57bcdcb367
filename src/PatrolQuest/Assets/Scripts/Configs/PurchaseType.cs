using System;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Configs
{
    /// <summary>
    /// One bit per store item; All is the bundle of every item, so owned types combine with |.
    /// </summary>
    [Flags]
    public enum PurchaseType
    {
        Varvara = 1,
        Snejka = 2,
        Clothes1 = 4,
        Clothes2 = 8,
        All = Varvara | Snejka | Clothes1 | Clothes2
    }
}
