/*
 * Runs the storage-permission dialogue with localized game pop-ups and raises Finished when the
 * flow ends, whether access was granted or refused. An explanatory pop-up leads to an OS request.
 * A plain denial brings one more pop-up and request. A never-ask choice, or a second denial, shows
 * a settings hint and then raises Finished.
 */
using System;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Message;
using UniRx;
using UnityDI;
using UnityEngine;
using UnityUi.Localization;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers
{
    public class RequestPermissionManager : MonoBehaviour
    {
        // Non Serialize

        public event Action Finished;

        [Dependency]
        public UIManager UIManager { get; private set; }

        public void AskForExternalStorage()
        {
            // All prompts are skipped when access is granted or when the PlayerPrefs flag shared
            // with AndroidExternalStoragePermissionManager is 1.
            if (!UniAndroidPermission.IsPermitted(AndroidPermission.WRITE_EXTERNAL_STORAGE) &&
                PlayerPrefs.GetInt("NEVER_ASK_PERMISSIONS", 0) != 1)
            {
                MessagePopUp messagePopUp = UIManager.GetWindow<MessagePopUp>();

                messagePopUp.AsYesMessagePopUp(Localization.Get("PERMISSION_REQUEST"));
                
                // The callback runs when the pop-up's result stream completes, not when it yields
                // a value. Subscribe is what makes the chain run at all.
                messagePopUp.PopUpResult
                    .DoOnCompleted(OnCompleted1)
                    .Subscribe();
            }
            else
            {
                NotifyFinished();
            }
        }

        private void NotifyFinished()
        {
            Finished?.Invoke();
        }

        private void OnCompleted1()
        {
            Debug.Log("OnCompleted1");

            UniAndroidPermission.RequestPremission(AndroidPermission.WRITE_EXTERNAL_STORAGE, NotifyFinished, OnDenied1);
        }

        private void OnDenied1(bool always)
        {
            Debug.Log("OnDenied1");

            // A never-ask denial on the first request skips the second pop-up and goes straight to
            // the settings hint, which also stores the flag.
            if (always)
            {
                OnDenied2(true);
                return;
            }

            MessagePopUp messagePopUp = UIManager.GetWindow<MessagePopUp>();

            messagePopUp.AsYesMessagePopUp(Localization.Get("PERMISSION_REQUEST_2"));
                
            messagePopUp.PopUpResult
                .DoOnCompleted(OnCompleted2)
                .Subscribe();
        }
        
        private void OnCompleted2()
        {
            Debug.Log("OnCompleted2");

            UniAndroidPermission.RequestPremission(AndroidPermission.WRITE_EXTERNAL_STORAGE, NotifyFinished, OnDenied2);
        }

        private void OnDenied2(bool always)
        {
            Debug.Log("OnDenied2");

            // Only a never-ask denial stores the flag. After a plain second denial the settings
            // hint still shows, but the next AskForExternalStorage call prompts again.
            if (always)
            {
                PlayerPrefs.SetInt("NEVER_ASK_PERMISSIONS", 1);
                PlayerPrefs.Save();
            }
            
            MessagePopUp messagePopUp = UIManager.GetWindow<MessagePopUp>();

            messagePopUp.AsYesMessagePopUp(Localization.Get("PERMISSION_SETTINGS"));
            
            messagePopUp.PopUpResult
                .DoOnCompleted(NotifyFinished)
                .Subscribe();
        }
    }
}
