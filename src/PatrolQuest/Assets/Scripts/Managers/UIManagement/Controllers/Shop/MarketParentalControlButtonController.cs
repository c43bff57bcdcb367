/*
 * Turns a press-and-hold on one parental-control symbol into observable results. Each press emits
 * on PointerDownObservable. PointerUpObservable later emits true once the press has lasted
 * HoldTimeout seconds, or false if the pointer is released sooner. Update checks the hold every
 * frame, so success is reported while the finger is still down. The button is bound to a
 * MarketParentalControlControllerManager parent.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Shop
{
    public class MarketParentalControlButtonController : BindableComponent, IPointerDownHandler, IPointerUpHandler, IController
    {
        /// <summary>
        /// Time.time of the current press; 0 means no hold is in progress.
        /// </summary>
        private float _pointerDownTime;

        [SerializeField] private ParentalControlSymbolType _symbolType;
        private Animator _parentalControlAnimator;

        private readonly Subject<bool> _pointerUpSubject = new Subject<bool>();
        private readonly Subject<Unit> _pointerDownSubject = new Subject<Unit>();

        [ParentDependency(typeof(MarketParentalControlControllerManager))]
        public IControllerManager ShopWindow
        {
            set { BindTo(this, value); }
        }

        /// <summary>
        /// Seconds a press must last to count, compared against differences of Time.time.
        /// </summary>
        public int HoldTimeout { get; set; }

        public ParentalControlSymbolType SymbolType
        {
            get { return _symbolType; }
        }

        public Animator ParentalControlAnimator
        {
            get { return _parentalControlAnimator; }
        }

        public IObservable<bool> PointerUpObservable
        {
            get { return _pointerUpSubject; }
        }

        public IObservable<Unit> PointerDownObservable
        {
            get { return _pointerDownSubject; }
        }

        public override void Awake()
        {
            // The Animator is taken from the parent object, not from this one; a missing one is
            // only logged.
            _parentalControlAnimator = transform.parent.GetComponent<Animator>();
            if (_parentalControlAnimator == null)
            {
                Debug.LogError("[ParentalControlButtonController:Awake] Animator not found");
            }

            base.Awake();
        }

        public void RegisterHandler<TController>(Action<TController> handler, TController controller)
            where TController : IController
        {
            // Each press calls handler with controller; AddTo ties the subscription to this
            // component's lifetime.
            PointerDownObservable.Do(_ => { handler(controller);}).Subscribe().AddTo(this);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            _pointerDownTime = Time.time;
            _pointerDownSubject.OnNext(Unit.Default);
        }

        private void Update()
        {
            // With HoldTimeout 3 and a press at 10.0, the first frame at 13.0 or later emits true
            // and clears the time, so it fires once. A press recorded at 0.1 seconds of game time
            // or earlier is treated as no press.
            if (_pointerDownTime > 0.1f && Time.time - _pointerDownTime >= HoldTimeout)
            {
                _pointerUpSubject.OnNext(true);
                _pointerDownTime = 0;
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // A release before the timeout, or after Update has already reported and cleared the
            // hold, emits false.
            if (_pointerDownTime <= 0.1f || Time.time - _pointerDownTime < HoldTimeout)
            {
                _pointerUpSubject.OnNext(false);
                _pointerDownTime = 0;
                return;
            }

            _pointerUpSubject.OnNext(true);
            _pointerDownTime = 0;
        }
    }
}
