/*
 * Settings popup of the main menu. Assigning MainMenuUIController and PopUpBackground shows the
 * back button, hides the buy buttons, records the Settings screen and subscribes both back paths
 * to one close handler. Button and toggle types bound through the Options base classes reach the
 * matching Handler method; the toggles start from PersistentData and write their changes back to
 * it.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.SceneManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.MainMenu;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Common;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ButtonControllers;
using UnityEngine;
using UnityEngine.UI;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;
using DRARITEC.PatrolQuest.Assets.Scripts.IAPs;
using System.Collections.Generic;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Message;
using UniRx;
using UnityDI;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Options.ToggleControllers;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Shop;
using System.Collections;
using UnityEngine.SceneManagement;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Options
{
    [WindowType(SceneTypes.MainMenu)]
    [CanvasType(typeof(MainOverlayCanvas), true)]
    public class OptionsWindow : AbstractPopUp
    {
        [SerializeField]
        private GameObject _throbber;

        [Dependency]
        public IAPController IAPController { private get; set; }

        [Dependency]
        public PersistentData PersistentData { private get; set; }

        [Dependency]
        public StatisticManager StatisticManager { private get; set; }

        [Dependency]
        public BannerManager BannerManager { private get; set; }
        
        public override MainMenuUIController MainMenuUIController
        {
            set
            {
                // The base setter runs first, then the main menu buttons are set for this window:
                // back shown, both buy buttons hidden.
                base.MainMenuUIController = value;

                value.SetButtonsVisibility(true, typeof(MainMenuBackButtonController));
                value.SetButtonsVisibility(false, typeof(MainMenuBuyButtonController));
                value.SetButtonsVisibility(false, typeof(MainMenuBuyAllController));

                value.OnBackButtonClick.Subscribe(BackButtonClickHandler);
            }
        }

        private const string PrivacyURL = "http://studio.example/privacy/";
        private const string SupportURL = "mailto:support@studio.example";

        private IEnumerator<IObservable<MessagePopUpResult>> _popUpEnumerator;

        private void Start()
        {
            // Moving the throbber under the window as its last sibling makes it draw over the
            // window's other UI.
            _throbber.transform.SetParent(transform);
            _throbber.transform.SetAsLastSibling();
        }

        public override PopUpBackground PopUpBackground
        {
            set
            {
                // Reports the Settings screen whenever a background is assigned.
                StatisticManager.SendScreen("Settings");
                value.OnBackgroudBackButtonClicked.Subscribe(BackButtonClickHandler);
            }
        }

        private void BackButtonClickHandler(ButtonClickController controller)
        {
            // Closes first, then subscribes to BannerManager.Show with no handlers, so its result
            // is ignored.
            UIManager.CloseWindow<OptionsWindow>(this);

            BannerManager.Show().Subscribe();
        }

        [Handler]
        private void FeedbackButtonClickHandler(Options.ButtonControllers.FeedbackButton button)
        {
            // The feedback and support buttons both open the same mail link.
            Application.OpenURL(SupportURL);
        }

        [Handler]
        private void PrivacyPolicyButtonClickHandler(Options.ButtonControllers.PrivacyPolicyButton button)
        {
            Application.OpenURL(PrivacyURL);
        }

        [Handler]
        private void RestorePurchasedButtonClickHandler(Options.ButtonControllers.RestorePurchasedButton button)
        {
            // RestorePurchasedButton hides itself in Start, so this runs only if that button is
            // shown again.
            IAPController.RestorePurchases();
        }

        [Handler]
        private void SupportButtonClickHandler(Options.ButtonControllers.SupportButton button)
        {
            Application.OpenURL(SupportURL);
        }

        [Initializer]
        private void MusicToggleInitializer(MusicToggle toggle)
        {
            // Initializers copy the saved flags into the toggles; the handlers below write changes
            // back.
            toggle.Toggle.isOn = PersistentData.IsMusicEnabled;
        }

        [Handler]
        private void MusicToggleHandler(MusicToggle toggle)
        {
            // Saves the new value and applies it at once: on starts the main menu track, off stops
            // the music.
            PersistentData.IsMusicEnabled = toggle.ToggleValue;

            if (toggle.ToggleValue)
            {
                AudioManager.PlayMusic("Music_MainMenu");
            }
            else
            {
                AudioManager.StopMusic();
            }
        }

        [Initializer]
        private void VoiceToggleInitializer(VoiceToggle toggle)
        {
            toggle.Toggle.isOn = PersistentData.IsSoundEnabled;
        }

        [Handler]
        private void VoiceToggleHandler(VoiceToggle toggle)
        {
            // Only saved; no sound is started or stopped here.
            PersistentData.IsSoundEnabled = toggle.ToggleValue;
        }
    }
}
