/*
 * Singleton scene object that sets up the banner system and shows banners. Init creates the Config
 * and starts its remote update. It also creates the storage and the timer, then starts the
 * metadata download. Other banner classes use Instance to run their coroutines.
 * ShowBannerIfPossible picks a banner and restarts the timer. It wires that banner's events, gets
 * a view object from the prefab or the preinstantiated one, and starts showing it. Pausing and
 * destruction save the timer, and resuming may reload it.
 */
using System;
using DRARITEC.PatrolQuest.Assets.Scripts.Configs;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Message;
using UniRx;
using UnityDI;
using UnityEngine;
using UnityDI.SceneObjectBinding;

namespace NormeNo
{
    public class NormeNoMain : ExtendedSceneObject
    {
        /// <summary>
        /// The first instance to run Awake wins, and later ones remove themselves.
        /// </summary>
        private static NormeNoMain _instance;

        Config _config;
        BannerStorage _storage;
        Banner _banner;
        BannerTimer _bannerTimer;
        GameObject _preinstantiatedBanner;

        public event Action InternetNotReachable;
        public event Action BannerClosed;
        public event Action PageOpened;
        public event Action<string> BannerShown;

        [Dependency]
        public GlobalConfig Config { private get; set; }

        [Dependency]
        public UIManager UIManager { private get; set; }

        [SerializeField]
        private GameObject _bannerPrefab;

        public GameObject BannerPrefab
        {
            get { return _bannerPrefab; }
        }
        
        public static NormeNoMain Instance
        {
            get { return _instance; }
        }

        public override void Awake()
        {
            base.Awake();
            if (_instance != null)
            {
                Debug.LogWarning("NormeNoMain instance already created");
                // Destroy(this) removes only this component, not its GameObject.
                Destroy(this);
                return;
            }
            DontDestroyOnLoad(gameObject);
            _instance = this;
            base.Awake();
        }

        public void Init(string zoneId)
        {
            // The one-argument overload needs a prefab because no preinstantiated object is
            // passed.
            if (_bannerPrefab == null)
            {
                Debug.LogWarning("Banner prefab not set!");
                return;
            }
            Init(zoneId, null);
        }
        
        public void Init(string zoneId, GameObject preinstantiatedBanner)
        {
            _preinstantiatedBanner = preinstantiatedBanner;
            Debug.Log("Initializing banner system. ZoneID: " + zoneId);
            // A prefab or a preinstantiated object must be available, or nothing is set up and
            // later calls will find _config null.
            if (_bannerPrefab == null && _preinstantiatedBanner == null)
            {
                Debug.LogWarning("Banner prefab not set!");
                return;
            }
            
            DontDestroyOnLoad(gameObject);

            _config = new Config();
            // The config download runs as a coroutine on this object.
            _config.UpdateConfig(this);
            _storage = new BannerStorage();
            _bannerTimer = new BannerTimer(_config);

            BannerMetadataDownloader.StartDownload(zoneId, _storage);
        }
        
        /// <summary>
        /// Init must have succeeded first. The method does not check the timer itself; it only
        /// restarts it. It returns the banner id, or null when banners are disabled or none has a
        /// cached picture.
        /// </summary>
        public string ShowBannerIfPossible(Canvas canvas = null)
        {
            if (!_config.ShowBannerEnabled)
            {
                Debug.Log("Show banners disabled");
                return null;
            }
            _banner = _storage.GetBannerToShow();
            if (_banner == null)
            {
                Debug.Log("No banners to show");
                return null;
            }
            _bannerTimer.Reset();

            // These handlers are removed again in OnBannerClosed, so a closed banner no longer
            // calls back.
            _banner.Closed += OnBannerClosed;
            _banner.InternetNotReachable += OnInternetNotReachable;
            _banner.PageOpened += OnPageOpened;
            
            // The tap subject emits at most once, so the destination page opens once per banner.
            _banner.TapObservable.Subscribe(_ =>
            {
                _banner.OpenDestPage();
            });

            GameObject bannerInstance;
            if(_bannerPrefab != null)
            {
                // When both are set, the prefab wins and a new copy is made for each show.
                bannerInstance = Instantiate(_bannerPrefab);
            }
            else
            {
                bannerInstance = _preinstantiatedBanner;
            }

            // The view is moved under the canvas only after the picture coroutine ends. On an
            // error, only a copy made from the prefab is destroyed, and a preinstantiated object
            // is kept.
            _banner.Show(bannerInstance)
                .DoOnCompleted(() =>
                {
                    BunnerReposition(canvas, bannerInstance);
                })
                .DoOnError(exception =>
                {
                    Debug.LogException(exception);
                    if (_bannerPrefab != null)
                    {
                        Destroy(bannerInstance);
                    }
                })
                .Subscribe();

            // Raised as soon as Show has started, not after the picture appears.
            if (BannerShown != null)
            {
                BannerShown(_banner.Id);
            }

            return _banner.Id;
        }

        /// <summary>
        /// Moves the banner under the canvas and stretches it to fill the canvas by zeroing its
        /// offsets. Nothing changes if there is no canvas or the banner is already its child.
        /// </summary>
        private void BunnerReposition(Canvas canvas, GameObject bunner)
        {
          
            if (canvas != null && bunner.transform.parent != canvas.transform)
            {
                bunner.transform.SetParent(canvas.transform);
                bunner.transform.localScale = Vector3.one;
                RectTransform rectTransform = bunner.GetComponent<RectTransform>();
                rectTransform.anchoredPosition = Vector2.zero;
                rectTransform.offsetMax = Vector2.zero;
                rectTransform.offsetMin = Vector2.zero;
            }
        }

        /// <summary>
        /// Pausing saves the remaining time. Resuming reloads it only if the timer has no real
        /// check time yet.
        /// </summary>
        public void OnApplicationPause(bool pauseStatus)
        {
            if (_bannerTimer == null)
            {
                return;
            }
            if (pauseStatus)
            {
                _bannerTimer.OnDeactivate();
            }
            else
            {
                _bannerTimer.OnActivate();
            }
        }

        public void OnDestroy()
        {
            if (_bannerTimer != null)
            {
                _bannerTimer.OnDeactivate();
            }
        }

        void OnPageOpened()
        {
            DispatchEvent(PageOpened);
        }

        void OnInternetNotReachable()
        {
            // Shows a no-connection popup through the UI manager before passing the event on to
            // subscribers.
            MessagePopUp messagePopUp = UIManager.ShowWindow<MessagePopUp>();
            messagePopUp.AsNoConnectionImagePopUp().Subscribe();
            DispatchEvent(InternetNotReachable);
            
        }

        void OnBannerClosed()
        {
            _banner.Closed -= OnBannerClosed;
            _banner.InternetNotReachable -= OnInternetNotReachable;
            _banner.PageOpened -= OnPageOpened;
            DispatchEvent(BannerClosed);
        }

        void DispatchEvent(Action evt)
        {
            if (evt != null)
            {
                evt();
            }
        }
    }
}
