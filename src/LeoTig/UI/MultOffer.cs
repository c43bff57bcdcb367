/*
 * Opens a store page for one fixed app entry when ShowMultBanner is called. If anything has
 * subscribed to OpenUrlCallback, the raw entry string goes to the subscribers and nothing is
 * opened here; otherwise the market URL is built and opened directly.
 */
using DRARITEC.Market;
using DRARITEC.PatrolQuest.Assets.Scripts.Configs;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.SceneManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Message;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Shop;
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using System;

namespace DRARITEC.LeoTig.UI
{
    public class MultOffer : SceneObject, IOpenUrl
    {
		private const string urlMult = "com.example.showcase&referrer=utm_source%3Dingame%26utm_campaign%3Dshowcase";

		public event Action<string> OpenUrlCallback;


        [Dependency]
        public GlobalConfig Config { private get; set; }

        [Dependency]
        public UIManager UIController { get; set; }

        [SerializeField]
        private ParentalControlControllerManager _parentalControlControllerManager;
                
        public void ShowMultBanner()
        {
            OpenUrl();
		} 

        private void OpenUrl()
        {
			// A subscriber fully replaces the direct open, so it has to build and open the URL
			// itself.
			if (OpenUrlCallback != null)
			{
				OpenUrlCallback(urlMult);
			}
			else 
			{
                string appUrl = "market://details?id=" + urlMult;
                Application.OpenURL(appUrl);
            }
		}
    }
}
