/*
 * Collects a promo code from the player, cleans it while it is typed, and sends it through the
 * PromocodeSender on the same object. It then reacts to the server's answer. Typing runs through
 * ValidateInput, which shows the OK button only when the text is exactly 16 characters long.
 * Pressing OK shows a loading overlay, hides the back button and starts a 10-second timer.
 * Whichever comes first restores the back button: an answer disposes the timer and branches on
 * Success, while the timer shows a generic error. A successful answer unlocks and awards a skin
 * and pushes it into the character selection window.
 */
using System;
using System.Text.RegularExpressions;
using DRARITEC.PatrolQuest.Assets.Scripts.Configs;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.SceneManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ButtonControllers;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.CharacterSelection;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.MainMenu;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Common;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;
using DRARITEC.PatrolQuest.Assets.Scripts.Rewards;
using DRARITEC.Promocode;
using UniRx;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;
using UnityUi.Localization;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Message
{
    [CanvasType(typeof(MainOverlayCanvas), true)]
    [WindowType(SceneTypes.MainMenu)]
    public class PromocodeInputWindow : AbstractWindow
    {
        [UnityEngine.SerializeField] private Button backGroundButton;
        [UnityEngine.SerializeField] private Button OkButton;
        [UnityEngine.SerializeField] private GameObject header;
        [UnityEngine.SerializeField] private InputField inputField;
        [UnityEngine.SerializeField] private GameObject InputBlock;
        [UnityEngine.SerializeField] private GameObject OkButtonBlock;
        [UnityEngine.SerializeField] private GameObject LoadingPopup;
        /// <summary>
        /// Fetched from this same GameObject in Start; every send and answer subscription goes
        /// through it.
        /// </summary>
        private PromocodeSender _promocodeSender;
        /// <summary>
        /// Subscription to the current 10-second timeout; disposing it when an answer arrives keeps
        /// the timeout error from appearing as well.
        /// </summary>
        private IDisposable timer;
        private MainMenuBackButtonController _backButton;
        
        [Dependency]
        public PersistentData SaveData { private get; set; }
        
        public override MainMenuUIController MainMenuUIController
        {
            set
            {
                // While this window is open the back button is shown and both buy buttons are
                // hidden, and a back click closes the window just as a background tap does.
                base.MainMenuUIController = value;
                value.SetButtonsVisibility(true, typeof(MainMenuBackButtonController));
                value.SetButtonsVisibility(false, typeof(MainMenuBuyButtonController));
                value.SetButtonsVisibility(false,typeof(MainMenuBuyAllController));
                value.OnBackButtonClick.Subscribe(OcBackButtonClicked);
            }
        }
        
        private void Start()
        {
            backGroundButton.onClick.AddListener(Close);
            OkButton.onClick.AddListener(SendPromocode);
            // The text is cleared before the value-changed listener is attached, so this reset
            // does not run ValidateInput.
            inputField.text = string.Empty;
            inputField.onValueChanged.AddListener(ValidateInput);
            _promocodeSender = GetComponent<PromocodeSender>();
            _backButton = GetComponentInChildren<MainMenuBackButtonController>();
        }

        private void ValidateInput(string inputString)
        {
            // Uppercases the text and removes every run of non-word characters (anything but
            // letters, digits and underscore), so typing "ab-cd" leaves "ABCD". Writing the result
            // back may fire this handler again, but the cleaned text then passes through
            // unchanged.
            inputString = inputString.ToUpper();
            var pattern = "\\W{1,16}";
            var replacement = string.Empty;
            var rgx = new Regex(pattern);
            var result = rgx.Replace(inputString, replacement);
            inputField.text = result;

            // Exactly 16 characters swaps the header for the OK button; any other length,
            // including more than 16, hides OK again.
            if(result.Length == 16)
            {
                OkButton.transform.gameObject.SetActive(true);
                header.SetActive(false);
            }
            else
            {
                OkButton.transform.gameObject.SetActive(false);
                header.SetActive(true);
            }
        }

        private void Close()
        {
            UIManager.CloseWindow(typeof(PromocodeInputWindow));            
        }

        private void OcBackButtonClicked(ButtonClickController controller)
        {
            Close();
        }
        
        private void OnDestroy()
        {
            backGroundButton.onClick.RemoveListener(Close);
            OkButton.onClick.RemoveListener(SendPromocode);
            _promocodeSender.OnAnswerReceived -= OnAnswerReceived;
        }

        private void SendPromocode()
        {
            var code = inputField.text;
            LoadingPopup.SetActive(true);
            // Removing before adding keeps a single subscription if OK is pressed more than once;
            // OnAnswerReceived also unsubscribes itself.
            _promocodeSender.OnAnswerReceived -= OnAnswerReceived;
            _promocodeSender.OnAnswerReceived += OnAnswerReceived;
            _promocodeSender.SendCode(code);
            // If no answer arrives within 10 seconds, this restores the back button, drops the
            // loading overlay and shows the localized error.
            timer = Observable.Timer(TimeSpan.FromSeconds(10)).Subscribe(_ =>
            {
                _backButton.gameObject.SetActive(true);                
                LoadingPopup.SetActive(false);
                ShowMessage(Localization.Get("PROMOCODES_ERROR1"));
            });
            // The back button is hidden only after the timer is set up; both the timer and any
            // answer show it again.
            _backButton.gameObject.SetActive(false);
        }

        private void OnSuccsessCode(ServerAnswer answer)
        {
            _backButton.gameObject.SetActive(true);                
            LoadingPopup.SetActive(false);
            InputBlock.SetActive(false);
            OkButtonBlock.SetActive(true);
            // The unlock flag is saved before the skin pack is awarded.
            SaveData.Progress.SecretSkinAvalible = true;
            SaveData.SaveProgress();
            var secretSkin = new SkinPackReward(".clothes_03");
            secretSkin.Award(SaveData);
            //Знаю про плохое смешение кода, но для старта кампании пойдет
            var characterSelectionWindow = FindObjectOfType<CharacterSelectionWindow>();
            // Pushes the skin to the character selection window found in the scene, so its slots
            // reflect the unlock at once.
            characterSelectionWindow.SetSkinToSlots("clothes_03");
        }

        private void OnFailCode(ServerAnswer answer)
        {
            _backButton.gameObject.SetActive(true);
            var messagePopUp = UIManager.GetWindow<MessagePopUp>();
            // Any unrecognized server message falls back to the same text as CodeNotFound; only
            // CodeActivateOnOther selects ERROR3.
            var message = "PROMOCODES_ERROR2";

            if(answer.Message == "CodeNotFound")
                message = "PROMOCODES_ERROR2";
            if(answer.Message == "CodeActivateOnOther")
                message = "PROMOCODES_ERROR3";

            messagePopUp.AsYesMessagePopUp(Localization.Get(message));
            // The loading overlay stays up until the player dismisses the message popup.
            messagePopUp.PopUpResult.DoOnCompleted(() => 
            {
                UIManager.CloseWindow<MessagePopUp>();                
                LoadingPopup.SetActive(false);
            })
            .Subscribe();
        }

        private void OnAnswerReceived(ServerAnswer answer)
        {
            // Unsubscribes first, so a later answer on the same sender cannot run this handler
            // again before the next send.
            _promocodeSender.OnAnswerReceived -= OnAnswerReceived;
            // timer is null only if no send has happened yet; disposing it cancels the pending
            // timeout message.
            if(timer != null)
            {
                timer.Dispose();
            }
            if(answer.Success)
            {
                OnSuccsessCode(answer);
            }
            else
            {
                OnFailCode(answer);
            }
        }

        /// <summary>
        /// Shows a one-button message and closes it when its result stream completes.
        /// </summary>
        private void ShowMessage(string message)
        {
            var messagePopUp = UIManager.GetWindow<MessagePopUp>();
            messagePopUp.AsYesMessagePopUp(message);
            messagePopUp.PopUpResult.DoOnCompleted(() => 
            {
                UIManager.CloseWindow<MessagePopUp>();
            })
            .Subscribe();
        }
    }
}
