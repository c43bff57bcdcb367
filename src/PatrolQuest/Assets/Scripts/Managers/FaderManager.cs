/*
 * Fades a child UI Image between transparent and opaque while keeping its original RGB, either
 * instantly or over a serialized duration via coroutines. Show fades in and Hide fades out. Each
 * first snaps alpha to its start value, then on finishing runs the optional callback and publishes
 * true for shown or false for hidden. Awake must run before any call, since it caches the image
 * and its colour.
 */
using System;
using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers {
    public class FaderManager : MonoBehaviour {
        //PRIVATE VARIABLES
        private Image _image;
        /// <summary>
        /// Captured once in Awake; only its RGB is reused, and alpha is always replaced.
        /// </summary>
        private Color _initialСolor;
        private Subject<bool> _stateChangedSubject = new Subject<bool>();

        //SERIALIZABLE VARIABLES
        [SerializeField]
        private float _tweenTime;

        public IObservable<bool> StateChangedObservable {
            get { return _stateChangedSubject; }
        }

        public void Awake() {
            _image = GetComponentInChildren<Image>();
            _initialСolor = _image.color;
        }

        public void SetVisibleNow() {
            _image.color = new Color(_initialСolor.r, _initialСolor.g, _initialСolor.b, 1);
        }

        public void SetHiddenNow() {
            _image.color = new Color(_initialСolor.r, _initialСolor.g, _initialСolor.b, 0);
        }

        public void Show(Action callback = null) {
            Debug.Log("[Fader] Show");
            _image.color = new Color(_initialСolor.r, _initialСolor.g, _initialСolor.b, 0f);
            // Nothing stops an earlier fade, so overlapping Show and Hide coroutines both write
            // alpha until each ends.
            StartCoroutine(ShowInternal(callback));
        }

        public void Hide(Action callback = null) {
            Debug.Log("[Fader] Hide");
            _image.color = new Color(_initialСolor.r, _initialСolor.g, _initialСolor.b, 1f);
            StartCoroutine(HideInternal(callback));
        }

        private IEnumerator ShowInternal(Action callback) {
            float from = 0f;
            float to = 1f;
            float time = 0f;
            // If _tweenTime is zero or less, the loop is skipped and the callback fires at once.
            while (time < _tweenTime) {
                // Example: with _tweenTime 0.5 and 0.25 s elapsed, alpha is 0.5. Time.deltaTime is
                // scaled, so a time scale of zero stalls the fade.
                float alpha = Mathf.Lerp(from, to, time / _tweenTime);
                _image.color = new Color(_initialСolor.r, _initialСolor.g, _initialСolor.b, alpha);
                time += Time.deltaTime;
                yield return null;
            }
            // Sets the exact target alpha, since the last loop step stops short of it.
            _image.color = new Color(_initialСolor.r, _initialСolor.g, _initialСolor.b, to);
            
            // The callback runs before subscribers are notified.
            if (callback != null) {
                callback();
            }
            _stateChangedSubject.OnNext(true);
            Debug.Log("[Fader] Fader shown");
        }

        private IEnumerator HideInternal(Action callback) {
            float from = 1f;
            float to = 0f;
            float time = 0f;
            // The loop mirrors ShowInternal.
            while (time < _tweenTime) {
                float alpha = Mathf.Lerp(from, to, time / _tweenTime);
                _image.color = new Color(_initialСolor.r, _initialСolor.g, _initialСolor.b, alpha);
                time += Time.deltaTime;
                yield return null;
            }
            _image.color = new Color(_initialСolor.r, _initialСolor.g, _initialСolor.b, to);
            
            if (callback != null) {
                callback();
            }
            _stateChangedSubject.OnNext(false);
            Debug.Log("[Fader] Fader hidden");
        }
    }
}
