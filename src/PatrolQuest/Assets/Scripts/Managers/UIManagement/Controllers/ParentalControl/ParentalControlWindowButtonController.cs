/*
 * Turns pointer presses on this button into a hold-or-release signal. OnPointerDown stamps
 * _pointerDownTime and emits on the down stream. Update and OnPointerUp compare the elapsed
 * seconds with HoldTimeout, then emit true on the up stream once the hold reaches it, or false
 * when it is released sooner. A zero _pointerDownTime means no press is in progress, and each
 * signal resets it.
 */
using System;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Shop;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ParentalControl
{
    public class ParentalControlWindowButtonController : BindableComponent, IPointerDownHandler, IPointerUpHandler, IController
    {
        private readonly Subject<bool> _pointerUpSubject = new Subject<bool>();
        private readonly Subject<Unit> _pointerDownSubject = new Subject<Unit>();
        private float _pointerDownTime;
        private Animator _parentalControlAnimator;
        
        [SerializeField]
        private ParentalControlSymbolType _symbolType;
        
        [ManagerDependency(typeof(ParentalControlWindow))]
        // ReSharper disable once UnusedMember.Local
        public IControllerManager ShopWindow
        {
            set { BindTo(this, value); }
        }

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
            // The button must sit under a parent transform, because the Animator is looked up
            // there and not on this object; a missing one is only logged.
            _parentalControlAnimator = transform.parent.GetComponent<Animator>();
            if (_parentalControlAnimator == null)
            {
                Debug.LogError("[ParentalControlButtonController:Awake] Animator not found");
            }
            
            base.Awake();
        }

        public void RegisterHandler<TController>(Action<TController> handler, TController controller) where TController : IController
        {
            // Each pointer down calls handler with the given controller, and AddTo ties the
            // subscription to this component's lifetime.
            PointerDownObservable
                .Do(_ => handler(controller))
                .Subscribe()
                .AddTo(this);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            _pointerDownTime = Time.time;
            _pointerDownSubject.OnNext(Unit.Default);
        }
        
        private void Update()
        {
            // Times at or below 0.1 s count as no press. Example with HoldTimeout 3 and a press at
            // 10.0: the frame at 12.5 returns early, and the frame at 13.0 emits true and resets,
            // so a release afterwards sees zero and emits false.
            if (_pointerDownTime <= 0.1f || (Time.time - _pointerDownTime < HoldTimeout))
            {
                return;
            }
            
            _pointerUpSubject.OnNext(true);
            _pointerDownTime = 0f;
        }
        
        public void OnPointerUp(PointerEventData eventData)
        {
            if (_pointerDownTime <= 0.1f || (Time.time - _pointerDownTime < HoldTimeout))
            {
                _pointerDownTime = 0f;
                _pointerUpSubject.OnNext(false);
                return;
            }
    
            // Reached when the hold has lasted HoldTimeout but Update has not yet emitted for it.
            _pointerUpSubject.OnNext(true);
            _pointerDownTime = 0f;
        }
    }
}
