/*
 * Animated map marker for one task tag that binds to its parent MapPointControllerManager. In
 * Awake it attaches animation events that raise an activation-finished stream and a one-shot
 * fade-out-finished stream. RegisterHandler calls the given handler each time activation finishes.
 * The reminder and fade-out triggers are set only when an initialized Animator is present.
 * OnEnable rebinds the animator so a re-shown pointer starts from its default state.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using DRARITEC.PatrolQuest.Assets.Scripts.Configs.Locations;
using DRARITEC.PatrolQuest.Assets.Scripts.AnimationUtility;

using UnityDI;

using UniRx;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Map {
    public class MapPointer : BindableComponent, IController {
        #region Public Fields

        [ParentDependency(typeof(MapPointControllerManager))]
        public IControllerManager MapPointerBlock {
            set {
                BindTo<MapPointer>(this, value);
            }
        }

        #endregion

        #region Serialized Fields

        [SerializeField]
        private TaskTag _buttonTag;

        [SerializeField]
        private Image _arrow;

        [SerializeField]
        private Image _point;

        #endregion

        #region Private Fields

        private Animator _animator;

        private Subject<Unit> _activationFinishedSubject = new Subject<Unit>();
        private Subject<Unit> _fadeoutFinishedSubject = new Subject<Unit>();

        #endregion

        #region Public Properties

        /// <summary>
        /// Alpha of the arrow image's colour.
        /// </summary>
        public float ColorAlpha {
            get {
                return _arrow.color.a;
            }
        }

        public TaskTag ButtonTag {
            get {
                return _buttonTag;
            }
        }

        public IObservable<Unit> ActivationFinishedObservable {
            get {
                return _activationFinishedSubject;
            }
        }

        public IObservable<Unit> FadeoutFinishedObservable {
            get {
                return _fadeoutFinishedSubject;
            }
        }

        #endregion

        #region IController implementation

        public void RegisterHandler<TController>(Action<TController> handler, TController controller) where TController : IController {
            // The fade-out event lambda reads this field when it fires, so after replacement it
            // signals the new subject.
            _fadeoutFinishedSubject = new Subject<Unit>();
            ActivationFinishedObservable.Do(_ => handler.Invoke(controller))
                                        .Subscribe()
                                        .AddTo(this);
        }

        #endregion

        #region BindableComponent overrides

        public override void Awake() {
            if(_animator == null) {
                _animator = GetComponent<Animator>();
            }

            var legacyAnimationEventsListener = gameObject.AddComponent<LegacyAnimationEventsListener>();
            // Fires at 0.2 of the "pointer_fadeout" animation, then completes, so the fade-out
            // stream signals only once per subject.
            legacyAnimationEventsListener.AddAnimationEvent("pointer_fadeout", 0.2f,
                                                            () => {
                _fadeoutFinishedSubject.OnNext(Unit.Default);
                _fadeoutFinishedSubject.OnCompleted();
            });

            // Fires at 1.19 of the "point_activation" animation without completing, so activation
            // can be reported each time it plays.
            legacyAnimationEventsListener.AddAnimationEvent("point_activation", 1.19f,
                                                            () => { _activationFinishedSubject.OnNext(Unit.Default); });

            base.Awake();
        }

        #endregion

        #region Public Methods

        public void EnableReminder() {
            // Skipped when the Animator is missing or not initialized.
            if (_animator == null || !_animator.isInitialized) {
                return;
            }

            _animator.SetTrigger("reminder");
        }

        public void FadeOut() {
            if (_animator == null || !_animator.isInitialized) {
                return;
            }

            _animator.SetTrigger("fadeout");
        }

        #endregion

        #region Unity Messages

        private void OnEnable() {
            if (_animator == null) {
                return;
            }

            // Resets the animator when the object is re-enabled, for example after EnablePointers
            // shows it again.
            _animator.Rebind();
        }

        #endregion
    }
}
