// Stand-in for the Appodeal ads wrapper: no ad is ever loaded or shown.
using System;
using UnityEngine;

namespace DRARITEC.AppodealAds
{
    public class AppodealWrapper : MonoBehaviour
    {
        // Raised when a shown ad is closed; no ad is ever shown, so it never fires.
        public event Action BannerClosed;

        public bool ShowVideo()
        {
            Debug.Log("[Appodeal] No video ad is loaded; nothing shown");
            return false;
        }
    }
}
