/*
 * Shows one banner in a view object and handles its tap and close actions. Show finds an
 * IBannerView under the given object and hooks its click events. It then loads the cached picture
 * through a coroutine, which it returns as an observable. A tap checks the network first and then
 * emits once on TapObservable. The subscriber answers with OpenDestPage, which sends click
 * tracking, opens the target link and calls Close. Close unhooks the view, hides it and raises
 * Closed. Tracking requests run as coroutines on the NormeNoMain singleton, so that instance must
 * exist.
 */
using System;
using System.Collections;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Message;
using UniRx;
using UnityEngine;

namespace NormeNo
{
    class Banner
    {
        readonly BannerInfo _bannerInfo;

        GameObject _bannerInstance;

        IParentalControl _parentalControl;

        public Banner(BannerInfo bannerInfo)
        {
            _bannerInfo = bannerInfo;
        }

        public event Action InternetNotReachable;

        public event Action Closed;

        public event Action PageOpened;

        private Subject<Unit> _tapSubject = new Subject<Unit>();

        public IObservable<Unit> TapObservable
        {
            get { return _tapSubject; }
        }

        public string Id
        {
            get { return _bannerInfo.Id; }
        }

        public bool IsPictureInCache()
        {
            return PictureCache.GetPathByFilename(_bannerInfo.Filename) != null;
        }

        public IObservable<Unit> Show(GameObject bannerInstance)
        {
            var view = bannerInstance.GetComponentInChildren<IBannerView>();
            if (view == null)
            {
                // The error goes back as an observable instead of being thrown, so the caller's
                // DoOnError handler receives it.
                return Observable.Throw<Unit>(new Exception("Can't find BannerView component"));
            }

            _bannerInstance = bannerInstance;
            
            view.BannerClicked += Tap;
            view.CloseClicked += CloseClicked;
            // The observable completes when the coroutine ends. A failed picture load also ends it
            // with a yield break, so that case completes without an error.
            return LoadPictureAndShow(view).ToObservable();
        }

        public void Tap()
        {
            Debug.Log("Tap");
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Debug.Log("Internet not reachable");
                DispatchEvent(InternetNotReachable);
                return;
            }

            _tapSubject.OnNext(Unit.Default);
            // The subject completes right after its first value, so any later taps reach no
            // subscriber.
            _tapSubject.OnCompleted();
        }

        public void Close()
        {
            Debug.Log("Closing banner");
            // Returns early if the banner was never shown or is already closed, so Closed is
            // raised at most once per Show.
            if (_bannerInstance == null)
            {
                return;
            }

            var bannerView = _bannerInstance.GetComponentInChildren<IBannerView>();
            if (bannerView != null)
            {
                bannerView.BannerClicked -= Tap;
                bannerView.CloseClicked -= CloseClicked;
            }

            if (_parentalControl != null)
            {
                _parentalControl.AgeConfirmed -= OpenDestPage;
            }
            
            _bannerInstance.GetComponentInChildren<IBannerView>().Hide();
            _bannerInstance = null;
            DispatchEvent(Closed);
        }

        IEnumerator LoadPictureAndShow(IBannerView view)
        {
            // Reads the picture from the local cache rather than the network. BannerStorage hands
            // out only banners whose file is already cached.
            var pictureUrl = "file://" + PictureCache.GetPathByFilename(_bannerInfo.Filename);

            Debug.Log("Downloading banner picture from: " + pictureUrl);
            var wwwPic = new WWW(pictureUrl);
            yield return wwwPic;

            if (!string.IsNullOrEmpty(wwwPic.error))
            {
                Debug.LogWarning("Can't download picture: " + wwwPic.error);
                yield break;
            }

            Debug.Log("Picture successfully downloaded");
            // The show is counted only after the picture loads, just before it is displayed.
            SendShowStatistics();
            view.Show(wwwPic.texture);
        }

       

        public void OpenDestPage()
        {
            SendClickStatistics();
            Application.OpenURL(_bannerInfo.Curl);
            DispatchEvent(PageOpened);
            Close();
        }

        void SendClickStatistics()
        {
            // Banner is not a MonoBehaviour, so it borrows the singleton to run the coroutine.
            NormeNoMain.Instance.StartCoroutine(SendStatisticsCoroutine(_bannerInfo.Turl));
        }

        void SendShowStatistics()
        {
            NormeNoMain.Instance.StartCoroutine(SendStatisticsCoroutine(_bannerInfo.Surl));
        }

        IEnumerator SendStatisticsCoroutine(string trackingUrl)
        {
            Debug.Log("Sending tracking request: " + trackingUrl);
            WWW www = new WWW(trackingUrl);
            yield return www;
            if (www.error != null)
            {
                Debug.LogError("Error sending tracking request: " + www.error);
            }
            else
            {
                Debug.Log("Sending tracking request succeeded");
            }
        }

        void CloseClicked()
        {
            Close();
        }

        /// <summary>
        /// Raising an event with no subscribers would throw, so the handler is checked for null
        /// first.
        /// </summary>
        void DispatchEvent(Action evt)
        {
            if (evt != null)
            {
                evt();
            }
        }
    }
}
