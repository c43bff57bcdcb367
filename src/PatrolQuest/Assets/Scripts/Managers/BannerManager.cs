using DRARITEC.AppodealAds;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;
using NormeNo;
using System;
using UniRx;
using UnityDI;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers
{
    public class BannerManager : MonoBehaviour
    {
        private const string AndroidKey = "ANDROID_BANNER_ID";
        private const string IosKey = "IOS_BANNER_ID";

        [SerializeField] AppodealWrapper appodealWrapper;
        [SerializeField] NormeNoMain normeNoMain;

        [Dependency]
        public UIManager UIManager { private get; set; }
        [Dependency]
        public StatisticManager StatisticManager { private get; set; }
        [Dependency]
        public PersistentData SaveData { private get; set; }

        private System.TimeSpan _lastShown;
        private bool isLastAppodeal;

        private int _showCount;

        private void Start()
        {
            string key = string.Empty;
#if UNITY_ANDROID
            key = UnityUi.Localization.Localization.Get(AndroidKey);
#elif UNITY_IPHONE
            key = UnityUi.Localization.Localization.Get(IosKey);
#endif
            normeNoMain.Init(key);
        }

        public IObservable<Unit> Show()
        {
            if (!IsShowIntervalOver())
            {
                return Observable.Empty<Unit>();
            }

            if (!isLastAppodeal && SaveData.Progress.Purchases.Count == 0)
            {
                return ShowAppodeal();
            }

            return ShowNormeNoAsObservable();
        }

        private IObservable<Unit> ShowAppodeal()
        {
            return Observable.Create<Unit>(observer =>
            {
                SetLastShowTime();
                Action onBannerClosed = observer.OnCompleted;
                appodealWrapper.BannerClosed += onBannerClosed;

                if (appodealWrapper.ShowVideo())
                {
                    Debug.Log("BannderManager: Video was shown");
                    isLastAppodeal = true;
                }
                else
                {
                    appodealWrapper.BannerClosed -= onBannerClosed;
                    return ShowNormeNoAsObservable().Subscribe(observer);
                }

                return Disposable.Create(() => appodealWrapper.BannerClosed -= onBannerClosed); ;
            });
        }

        private IObservable<Unit> ShowNormeNoAsObservable()
        {
            return Observable.Create<Unit>(observer =>
            {
                SetLastShowTime();

                Action bannerClosed = observer.OnCompleted;

                try
                {
                    normeNoMain.BannerClosed += bannerClosed;

                    if (normeNoMain.ShowBannerIfPossible(UIManager.GetCanvas<MainOverlayCanvas>().Canvas) == null)
                    {
                        Debug.LogError("Could not create banner");
                        observer.OnCompleted();
                    }
                    else
                    {
                        StatisticManager.SendScreen("Banner");
                        isLastAppodeal = false;
                        observer.OnNext(Unit.Default);
                    }
                }
                catch(Exception exception)
                {
                    observer.OnError(exception);
                }

                return Disposable.Create(() => normeNoMain.BannerClosed -= bannerClosed);
            })
            .DoOnError(exception => 
            {
                OnExeption(exception);
            });
        }

        private void OnExeption(Exception exception)
        {
            if (exception is BannerIsNullException)
            {
                Debug.Log(exception.Message);
            }
            else
            {
                Debug.LogException(exception);
            }
        }

        private bool IsShowIntervalOver()
        {
            TimeSpan currenTime = TimeSpan.FromTicks(DateTime.Now.Ticks);

            TimeSpan passedTime = currenTime - _lastShown;

            return passedTime >= new TimeSpan(0, 10, 0);
        }

        private void SetLastShowTime()
        {
            _lastShown = TimeSpan.FromTicks(DateTime.Now.Ticks);
        }

        private class BannerIsNullException : Exception
        {
            public BannerIsNullException(string message) : base(message) { }
        }
    }
}
