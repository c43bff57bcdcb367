using System;
using System.Collections;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Message;
using UniRx;
using UnityDI;
using UnityEngine;

namespace DRARITEC.Market
{
    [RequireComponent(typeof(LoadingMarket))]
    public class MarketController : MarketBase, IOpenUrl
    {
        private LoadingMarket _loadMarket;

        /// <summary>
        /// True while a ShowMarket call is within its two-second cooldown; further calls in that
        /// window return immediately.
        /// </summary>
        private bool _isMarketClick;

        [SerializeField]
        [Header("Нужно ли открывать ссылки в UniWebView браузером по умолчанию")]
        private bool _openLinksInExternalBrowser;

        [Header("Показывать UniWebView только после загрузки страницы")]
        [SerializeField]
        private bool _autoShowWhenLoadComplete;

        [Dependency]
        public UIManager UIManager { protected get; set; }

        private UniWebView _webView;

        /// <summary>
        /// Shared by every instance. It is set when a page is shown and cleared on any received
        /// message, on regaining focus or on resume.
        /// </summary>
        public static bool AppPause;
        public event Action<string> OpenUrlCallback;

        private void Start()
        {
            _loadMarket = GetComponent<LoadingMarket>();
        }

        public void ShowMarket()
        {
            // With no network, only a connection-error popup is shown and nothing is loaded or
            // debounced.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                var m = UIManager.ShowWindow<MessagePopUp>();
                m.AsNoConnectionMessagePopUp().Subscribe();
                return;
            }

            if (_isMarketClick)
            {
                return;
            }

            _isMarketClick = true;
            // Real time is used, so the cooldown still elapses when Time.timeScale is zero.
            StartCoroutine(WaitMarketController());

            // Unity's bool check also treats a destroyed web view as absent, so a new one is
            // created after a previous view was closed.
            if (!_webView)
            {
                _webView = CreateWebView();
            }

            LoadMarket();
            // Removing before adding keeps a single Create subscription even if ShowMarket runs
            // again before Done fires.
            _loadMarket.Done -= Create;
            _loadMarket.Done += Create;
        }

        private IEnumerator WaitMarketController()
        {
            yield return new WaitForSecondsRealtime(2);
            _isMarketClick = false;
        }

        private void LoadMarket()
        {
            _loadMarket.LoadingFiles();
        }

        private void Create(string file)
        {
            // Unsubscribing on the first call makes each ShowMarket deliver at most one file.
            _loadMarket.Done -= Create;

            var url = file;
            var language = Application.systemLanguage == SystemLanguage.Russian ? "ru" : "en";
            if (!string.IsNullOrEmpty(_folder))
            {
                url = string.Format("{0}/{1}/{2}", _folder, language, url);
            }

            var path = string.Format("file://{0}/{1}", Application.persistentDataPath, url);
            _webView.url = path;
            _webView.openLinksInExternalBrowser = _openLinksInExternalBrowser;
            // Messages are only handled when links stay inside the view; with external browser
            // opening, no handler is attached.
            if (!_openLinksInExternalBrowser)
            {
                _webView.OnReceivedMessage -= OnReceivedMessage;
                _webView.OnReceivedMessage += OnReceivedMessage;
            }

            _webView.autoShowWhenLoadComplete = _autoShowWhenLoadComplete;
            _webView.Load();

            _webView.Show(false, UniWebViewTransitionEdge.None, 0.4f, null);
            AppPause = true;
        }

        private UniWebView CreateWebView()
        {
            // A GameObject named "WebView" is reused if one exists, but each call adds a new
            // UniWebView component to it.
            var go = GameObject.Find("WebView") ?? new GameObject("WebView");
            var webView = go.AddComponent<UniWebView>();
            webView.toolBarShow = false;
            return webView;
        }

        private void OnReceivedMessage(UniWebView webView, UniWebViewMessage message)
        {
            Debug.Log("#@_message: " + message.ToString());
            AppPause = false;

            if (message.path == "close")
            {
                Destroy(webView);
                _webView.OnReceivedMessage -= OnReceivedMessage;
                _webView = null;
                return;
            }

            // Any other path is treated as an application id. A subscriber to OpenUrlCallback
            // takes precedence over opening the market link, and the view is destroyed after this
            // single message.
            if (OpenUrlCallback != null)
            {
                OpenUrlCallback(message.path);
            }
            else
            {
                OpenUrl(message.path);
            }

            _webView.OnReceivedMessage -= OnReceivedMessage;
            Destroy(webView);
            _webView = null;
        }

        /// <summary>
        /// Открытие ссылки в маркете
        /// </summary>
        /// <param name="url">Идентификатор приложения</param>
        private void OpenUrl(string url)
        {
            string marketUrl = "market://details?id=" + url;
            Application.OpenURL(marketUrl);
        }

        private void OnDestroy()
        {
            _isMarketClick = false;

            // Unsubscribing stops a surviving web view from calling back into this destroyed
            // controller.
            if (_webView != null)
            {
                _webView.OnReceivedMessage -= OnReceivedMessage;
            }
        }

        private void OnApplicationFocus(bool focus)
        {
            if (focus)
            {
                AppPause = false;
            }
        }

        private void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                // On pause the view is only hidden, not destroyed, so it keeps its loaded page.
                if (_webView)
                {
                    _webView.Hide(false, UniWebViewTransitionEdge.None, 0.4f, null);
                }
            }
            else
            {
                AppPause = false;
            }
        }
    }
}
