/*
 * Rotates animated store buttons in the main menu market window and opens store pages for them.
 * The shown button is picked through each Animator's show flag, and its index persists in
 * PlayerPrefs under AppsMult; it advances when the FixedUpdate countdown runs out, or on regaining
 * focus or unpausing once _secondsToChange has passed. Buttons hide while a CollectionWindow
 * exists. Links from the child MarketController reach OpenStore, which checks connectivity before
 * opening the store.
 */
using System;
using System.Collections;
using DRARITEC.Generic.Monads;
using DRARITEC.Market;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.SceneManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Message;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Collection;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Shop;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Tutorial;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Market
{
    [CanvasType(typeof(MainOverlayCanvas))]
    [WindowType(SceneTypes.MainMenu)]
    public class MarketWindow : AbstractWindow
    {
        /// <summary>
        /// Checked only on focus or unpause against _lastTimeShow; the field below instead refills
        /// the FixedUpdate countdown.
        /// </summary>
        [SerializeField] [Header("Через какое время смениться кнопка (в секундах)")] private float _secondsToChange = 600;
        [SerializeField] [Header("Через какое время смениться кнопка без фокуса (в секундах)")] private float _nonFocusSecondsToChange = 600;

        /// <summary>
        /// Needs at least two entries, since indices 0 and 1 are used directly; entry 0 also stands
        /// for the visibility of the whole set.
        /// </summary>
        [SerializeField] private Animator[] _btns;

        [SerializeField] private ParentalControlControllerManager _parentalControlControllerManager;

        private const string AppsMult = "AppsMultBtn";

        private enum AnimBool
        {
            show
        }

        private bool _isAgeConfirmed;

        /// <summary>
        /// Seconds left before FixedUpdate forces ChangeButton; each ChangeButton call refills it.
        /// </summary>
        private float _timeLost;

        private string _url;
        private bool _isGameOpenClick;
        private MarketController _cotroller;

        private DateTime _lastTimeShow;

        public event Action TakeOffer;

        public void Start()
        {
            _lastTimeShow = DateTime.Now;

            _cotroller = GetComponentInChildren<MarketController>();

            _cotroller.OpenUrlCallback += OpenStore;
        }

        private void Update()
        {
            if (FindObjectOfType<CollectionWindow>() != null)
            {
                ShowButton(false);
            }
            else
            {
                ShowButton(true);
            }
        }

        private void ShowButton(bool show)
        {
            // Returns when nothing changes, so the per-frame Update does not reapply OnEnable
            // every frame.
            if (_btns[0].gameObject.activeInHierarchy == show)
            {
                return;
            }

            _btns.ForEach(_btn => _btn.gameObject.SetActive(show));

            if (show)
            {
                // Reapplies the show flags after the buttons were switched back on.
                OnEnable();
            }
        }

        [Initializer]
        private void InitializeParentalControllerManager(MarketParentalControlControllerManager controllerManager)
        {
            
        }

        private void OnEnable()
        {
            // First run: a Russian system language shows button 0, any other shows button 1, and
            // index 0 is saved either way. Later runs advance the rotation instead.
            if (PlayerPrefs.HasKey(AppsMult))
            {
                ChangeButton();
            }
            else
            {
                if (Application.systemLanguage == SystemLanguage.Russian)
                {
                    _btns[0].SetBool(AnimBool.show.ToString(), true);
                }
                else
                {
                    _btns[1].SetBool(AnimBool.show.ToString(), true);
                }
                    
                PlayerPrefs.SetInt(AppsMult,0);
                _timeLost = _nonFocusSecondsToChange;
            }
        }

        public void OpenStore(string url)
        {
            Debug.Log("#@_message: 1 os " + url);

            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                MessagePopUp popup = UIManager.ShowWindow<MessagePopUp>();

                popup.AsNoConnectionImagePopUp().Subscribe();
            }
            else
            {
                OpenUrl(url);
            }
        }

        private void OnApplicationFocus(bool focus)
        {
            if (focus)
            {
                DateTime now = DateTime.Now;

		        // OnApplicationPause below makes the same check; on a resume that raises both, the
		        // first updates _lastTimeShow, so the button changes only once.
		        if ((now-_lastTimeShow).TotalSeconds >= _secondsToChange)
		        {
		            _lastTimeShow = now;

                    ChangeButton();
                }
            }
        }

        private void OnApplicationPause(bool pause)
        {
            if (!pause)
            {
                DateTime now = DateTime.Now;

                if ((now-_lastTimeShow).TotalSeconds >= _secondsToChange)
                {
                    _lastTimeShow = now;

                    ChangeButton();
                }
            }
        }

        private void FixedUpdate()
        {
            // Inside FixedUpdate, Time.deltaTime is the fixed step in scaled game time, e.g. 600
            // seconds at a 0.02 step run out after 30000 steps.
            _timeLost -= Time.deltaTime;

            if (_timeLost < 0)
                ChangeButton();
        }

        private void ChangeButton()
        {
            // Other languages always keep button 1 shown and never rotate; only the countdown is
            // refilled.
            if (Application.systemLanguage != SystemLanguage.Russian)
            {
                _btns[0].SetBool(AnimBool.show.ToString(), false);
                _btns[1].SetBool(AnimBool.show.ToString(), true);
                _timeLost = _nonFocusSecondsToChange;

                return;
            }

            int shownIndex = PlayerPrefs.GetInt(AppsMult);

            // Wraps around the array: with 3 buttons and stored index 2, (2 + 1) % 3 gives 0. A
            // missing key reads as 0.
            shownIndex = (shownIndex + 1) % _btns.Length;
            
            for (int i = 0; i < _btns.Length; i++)
            {
                _btns[i].SetBool(AnimBool.show.ToString(), i == shownIndex);
            }

            PlayerPrefs.SetInt(AppsMult, shownIndex);
            _timeLost = _nonFocusSecondsToChange;
        }

        private void OpenUrl(string url)
        {
            // Clicks within two realtime seconds of an accepted one are ignored; realtime keeps
            // the guard running when timeScale is 0.
            if (_isGameOpenClick)
            {
                return;
            }

            _isGameOpenClick = true;

            StartCoroutine(WaitGameOpenClick());

            Debug.Log("#@_message: OpenUrl " + url);
            string appUrl = "market://details?id=" + url;

            Debug.Log("#@_message: appUrl " + url);

            Application.OpenURL(appUrl);
        }

        private IEnumerator WaitGameOpenClick()
        {
            yield return new WaitForSecondsRealtime(2f);
            _isGameOpenClick = false;
        }

        private void OnDestroy()
        {
            _cotroller.OpenUrlCallback -= OpenStore;
            _isGameOpenClick = false;
        }
    }
}
