/*
 * Asks the player, through a chain of yes/no pop-ups, whether they like the game. It then sends
 * them to the platform's store page or to a support link, and stores a PersistentData flag so they
 * aren't asked again. ShowReviewDialog opens the first question: Yes leads to the rating prompt,
 * and No or Cancel to the feedback prompt. Each path that stores the flag also pushes a signal on
 * WindowClosedObservable. Store links are built after Unity deserializes the component, by reading
 * the fields tagged with StoreURLAttribute.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Message;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityDI;
using UnityEngine;
using UnityUi.Localization;
using Object = UnityEngine.Object;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UserRatingManagement
{
    public class UserRatingManager : MonoBehaviour, ISerializationCallbackReceiver
    {
        /// <summary>
        /// The attribute pairs a platform with a format string whose {0} slot is filled with this
        /// field's value in OnAfterDeserialize.
        /// </summary>
        [UserRatingManager.StoreURL(RuntimePlatform.IPhonePlayer, "itms-apps://itunes.apple.com/app/{0}")]
        [SerializeField]
        private string _appleStoreID;
        /// <summary>
        /// PersistentData key: absent or true means the dialog may still be shown, and false
        /// suppresses it for good.
        /// </summary>
        private const string ShowReviewKey = "ReviewShow";
        [UserRatingManager.StoreURL(RuntimePlatform.Android, "market://details?id={0}")]
        [SerializeField]
        private string _googleStoreID;
        private const string SupportURL = "mailto:support@helpdesk.example";
        /// <summary>
        /// These serialized strings are passed to Localization.Get as keys, not shown directly.
        /// </summary>
        [SerializeField]
        private string _ratingMessageLocalizationKey = "Поставьте, пожалуйста, нам оценку!";
        [SerializeField]
        private string _feedbackMessageLocalizationKey = "Расскажите, пожалуйста, нам, что вы думаете об игре.";
        [SerializeField]
        private string _queryMessageLocalizationKey = "Вам нравится наша игра?";
        /// <summary>
        /// Maps each platform to its full store URL; filled on deserialization and read in
        /// OpenStoreURL.
        /// </summary>
        private Dictionary<UnityEngine.RuntimePlatform, string> _platformStoreURLs;
        private readonly Subject<UniRx.Unit> _closedSubject = new Subject<UniRx.Unit>();

        [Dependency]
        public UIManager UIManager { private get; set; }

        [Dependency]
        public PersistentData UserData { private get; set; }

        /// <summary>
        /// Emits each time CloseForever runs. Choosing Yes on the rating prompt on a platform
        /// without a store URL emits nothing.
        /// </summary>
        public IObservable<UniRx.Unit> WindowClosedObservable
        {
            get { return _closedSubject; }
        }

        /// <summary>
        /// Lets other code read or reset the same PersistentData flag.
        /// </summary>
        public string RatingSaveKey
        {
            get { return ShowReviewKey; }
        }

        public void OnBeforeSerialize()
        {

        }

        public void OnAfterDeserialize()
        {
            // Built once per instance; later deserializations keep the first map.
            if (_platformStoreURLs != null)
                return;
            _platformStoreURLs = new Dictionary<UnityEngine.RuntimePlatform, string>();
            // Scans public and non-public instance fields for the attribute; a later field with
            // the same platform would replace an earlier entry.
            foreach (var fieldInfo in GetType()
                .GetFields(System.Reflection.BindingFlags.Instance |
                    System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public)
                .Where(fieldInfo => Attribute.IsDefined(fieldInfo, typeof(UserRatingManager.StoreURLAttribute))))
            {
                var attribute = MinigameTypeHelper.GetAttribute<UserRatingManager.StoreURLAttribute>(fieldInfo);
                _platformStoreURLs[attribute.Platform] = string.Format(attribute.StoreURLPrefix, fieldInfo.GetValue(this));
            }
        }

        public void ShowReviewDialog()
        {
            Debug.Log("#@: In ShowReviewDialog()");
            // The default is true, so a player who never answered is asked.
            if (!UserData.GetBool(ShowReviewKey, true))
                return;

            Debug.Log("#@: ShowReviewKey - true");
            // The empty completion callbacks mean nothing extra runs after any answer.
            ShowYesNoPopUp(_queryMessageLocalizationKey, new Action(ShowRatingDialog), new Action(ShowFeedbackDialog), (() =>
            {
            }));
        }

        private void ShowRatingDialog()
        {
            // Yes opens the store; No stores the flag so the question isn't asked again.
            ShowYesNoPopUp(_ratingMessageLocalizationKey, new Action(OpenStoreURL), () => CloseForever(), (() =>
            {
            }));
        }

        private void ShowFeedbackDialog()
        {
            // Either answer stores the flag, and Yes also opens the support link.
            ShowYesNoPopUp(_feedbackMessageLocalizationKey, new Action(OpenFeedbackForm), new Action(CloseForever), (() =>
            {
            }));
        }

        private void ShowYesNoPopUp(string localizationKey, Action onAccept, Action onDecline, Action onComplete)
        {
            UIManager
                .ShowWindow<MessagePopUp>()
                .AsYesNoMessagePopUp(Localization.Get(localizationKey))
                .Subscribe(result =>
                {
                    // No and Cancel are handled alike. Any other result runs neither callback but
                    // still reaches onComplete.
                    switch (result)
                    {
                        case MessagePopUpResult.Yes:
                            onAccept();
                            break;
                        case MessagePopUpResult.No:
                        case MessagePopUpResult.Cancel:
                            onDecline();
                            break;
                    }
                    onComplete();
                });
        }

        private void CloseForever()
        {
            UserData.SetValue(ShowReviewKey, false);
            _closedSubject.OnNext(UniRx.Unit.Default);
        }

        private void OpenFeedbackForm()
        {
            CloseForever();
            Application.OpenURL(SupportURL);
            
        }

        private void OpenStoreURL()
        {
            // Only iPhone and Android entries exist. On any other platform nothing happens and the
            // flag isn't stored, so the question can appear again.
            if (!_platformStoreURLs.ContainsKey(Application.platform))
                return;
            var url = _platformStoreURLs[Application.platform];
            CloseForever();
            Application.OpenURL(url);
        }

        /// <summary>
        /// Private and nested, so only this class's fields can carry it; it is read back by
        /// reflection through MinigameTypeHelper.GetAttribute.
        /// </summary>
        private class StoreURLAttribute : Attribute
        {
            public RuntimePlatform Platform { get; private set; }

            public string StoreURLPrefix { get; private set; }

            public StoreURLAttribute(RuntimePlatform platform, string storeURLPrefix)
            {
                Platform = platform;
                StoreURLPrefix = storeURLPrefix;
            }
        }
    }
}
