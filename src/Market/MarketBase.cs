/*
 * Base scene object holding the serialized folder that market page paths start with.
 */
using UnityEngine;

namespace DRARITEC.Market
{
    public class MarketBase : UnityDI.SceneObjectBinding.SceneObject
    {
        [SerializeField]
        protected string _folder = "Market";
    }
}
