/*
 * Walks an Android player through a storage-permission request with native alerts, and reports the
 * end of the flow through an observable that emits one Unit and completes. If access is already
 * granted or the stored never-ask flag is set, it returns at once. Otherwise it hooks the alert
 * events and shows the first of two explanatory messages. Ok asks the OS for permission, while a
 * cancel or a plain denial moves on to the next message. Once both messages are used, or after a
 * never-ask denial, a final alert is shown, and any response to it finishes the flow.
 */
using System.Collections.Generic;
using System.Linq;
using Prime31;
using UniRx;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.PermissionManagement
{
    public class AndroidExternalStoragePermissionManager : IExternalStoragePermissionManager
    {
        /// <summary>
        /// One constant is both the button label passed to showAlert and the value matched in
        /// AlertButtonClickedEventHandler, so the two always agree.
        /// </summary>
        private const string PositiveButtonID = "Ok";

        /// <summary>
        /// Built on first use over only the first two messages and kept for the life of the
        /// instance. Once both messages have been shown, MoveNext stays false and every later
        /// cancel goes straight to the final message.
        /// </summary>
        private IEnumerator<string> _messagesIterator;

        /// <summary>
        /// A new subject is created for each prompting request. OnFinish nulls it after it has
        /// emitted, completed and been disposed.
        /// </summary>
        private Subject<Unit> _permissionRequestFinish;

        private bool IsRussian => Application.systemLanguage == SystemLanguage.Russian;

        private string Title => IsRussian ? "Внимание!" : "Permission request";

        public IObservable<Unit> AskForExternalStorage()
        {
            Log("AndroidExternalStoragePermissionManager.AskForExternalStorage");

            bool isPermitted = UniAndroidPermission.IsPermitted(AndroidPermission.WRITE_EXTERNAL_STORAGE);
            // RequestPermissionManager uses this same PlayerPrefs key, so a 1 written by either
            // class skips the prompts in both.
            bool neverAskPermissions = PlayerPrefs.GetInt("NEVER_ASK_PERMISSIONS", 0) == 1;

            if (isPermitted || neverAskPermissions)
            {
                Log("[AndroidExternalStoragePermissionManager::AskForExternalStorage]  isPermitted || neverAskPermissions == true");
                return Observable.ReturnUnit();
            }

            // A fresh subject is needed because OnFinish disposes the previous one. The handlers
            // are attached before the alert appears so that its response is caught.
            _permissionRequestFinish = new Subject<Unit>();
            Subscribe();
            ShowNextMessage();

            return _permissionRequestFinish;
        }

        private void Subscribe()
        {
            EtceteraAndroidManager.alertButtonClickedEvent += AlertButtonClickedEventHandler;
            EtceteraAndroidManager.alertCancelledEvent += AlertCancelledEventHandler;
        }

        private void Unsubscribe()
        {
            EtceteraAndroidManager.alertButtonClickedEvent -= AlertButtonClickedEventHandler;
            EtceteraAndroidManager.alertCancelledEvent -= AlertCancelledEventHandler;
        }

        private void AlertCancelledEventHandler()
        {
            OnCancelClicked();
        }

        private void AlertButtonClickedEventHandler(string buttonID)
        {
            // Any button value other than Ok is handled as a cancel.
            switch (buttonID)
            {
                case PositiveButtonID:
                    OnOkClicked();
                    break;

                default:
                    OnCancelClicked();
                    break;
            }
        }

        private void OnOkClicked()
        {
            UniAndroidPermission.RequestPremission(AndroidPermission.WRITE_EXTERNAL_STORAGE, OnPermisssionAccepted,
                OnPermissionDenied);
        }

        private void OnCancelClicked()
        {
            // The first cancel shows message two. A second cancel or denial finds the iterator
            // spent and shows the final message instead.
            if (!ShowNextMessage())
                ShowLastMessage();
        }

        private void OnPermisssionAccepted()
        {
            Log("AndroidExternalStoragePermissionManager.OnPermisssionAccepted");
            Unsubscribe();
            OnFinish();
        }

        private void OnPermissionDenied(bool neverAskPermissions)
        {
            Log("AndroidExternalStoragePermissionManager.OnPermissionDenied");

            // A plain denial is treated like a cancel. A never-ask denial stores the flag so that
            // later calls return at once, then shows the final message.
            if (!neverAskPermissions)
            {
                OnCancelClicked();
            }
            else
            {
                PlayerPrefs.SetInt("NEVER_ASK_PERMISSIONS", 1);
                PlayerPrefs.Save();
                ShowLastMessage();
            }
        }

        private bool ShowNextMessage()
        {
            if (_messagesIterator == null)
                _messagesIterator = MessagesCollection().Take(2).GetEnumerator();

            bool hasNext = _messagesIterator.MoveNext();

            if (hasNext)
                ShowNativeAndroidAlert(_messagesIterator.Current);

            return hasNext;
        }

        private IEnumerable<string> MessagesCollection()
        {
            return IsRussian ? RussianMessagesCollection() : EnglishMessagesCollection();
        }

        private IEnumerable<string> EnglishMessagesCollection()
        {
            yield return
                "You are going to get a permission request to access device storage. This way will be able to save data locally.";
            yield return "The game cannot store data to your device without access permission.";
            yield return
                "The game cannot operate fully without access permission. You can allow access to the device storage in the application settings";
        }

        private IEnumerable<string> RussianMessagesCollection()
        {
            yield return
                "Дайте, пожалуйста, разрешение на доступ к внешней памяти, чтобы игра могла считывать данные из файла дополнений";
            yield return
                "Если вы не разрешите доступ к внешней памяти, на некоторых устройствах игра не сможет запуститься";
            yield return
                "Если возникнут проблемы с запуском игры, дайте, пожалуйста, доступ к внешней памяти в настройках приложения";
        }

        private void ShowNativeAndroidAlert(string message)
        {
            string title = Title;
            string positiveButtonTitle = PositiveButtonID;

            EtceteraAndroid.showAlert(title, message, positiveButtonTitle);
        }

        private void ShowLastMessage()
        {
            // The normal handlers are swapped for the common ones, so Ok on the final alert ends
            // the flow instead of requesting permission again.
            Unsubscribe();
            SubscribeCommon();
            // The final message is the third entry of the collection, the one the Take(2) iterator
            // never reaches.
            ShowNativeAndroidAlert(MessagesCollection().Last());
        }

        private void SubscribeCommon()
        {
            EtceteraAndroidManager.alertButtonClickedEvent += OnCommonButtonClicked;
            EtceteraAndroidManager.alertCancelledEvent += OnCommonButtonClicked;
        }

        private void UnsubscribeCommon()
        {
            EtceteraAndroidManager.alertButtonClickedEvent -= OnCommonButtonClicked;
            EtceteraAndroidManager.alertCancelledEvent -= OnCommonButtonClicked;
        }

        /// <summary>
        /// This overload fits the button-clicked event. The button value is ignored because any
        /// response to the final alert finishes the flow.
        /// </summary>
        private void OnCommonButtonClicked(string message)
        {
            OnCommonButtonClicked();
        }

        private void OnCommonButtonClicked()
        {
            UnsubscribeCommon();
            OnFinish();
        }

        /// <summary>
        /// Handlers are already detached on both paths that reach here, so the returned observable
        /// fires once per request.
        /// </summary>
        private void OnFinish()
        {
            Log("AndroidExternalStoragePermissionManager.OnFinish");

            _permissionRequestFinish.OnNext(Unit.Default);
            _permissionRequestFinish.OnCompleted();
            _permissionRequestFinish.Dispose();
            _permissionRequestFinish = null;
        }

        private void Log(string message)
        {
        }
    }
}
