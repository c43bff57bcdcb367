/*
 * Drives an on-screen hand cursor that demonstrates taps, swipes and circles for tutorials. Init
 * loads the hand prefab asynchronously and creates one shared instance under this window. Each
 * Start* method then positions that instance, usually plays arrival particles, and chains gesture
 * tweens whose last step pushes a unit value into one of the finished subjects. Chained tutorials
 * record their tweens in one list so the next such tutorial can kill them first, while the plain
 * swipe hands a point list to Update, which steps the hand along it each frame. A separate follow
 * mode reparents the hand under another transform and loops a short bounce after a one-second
 * delay.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.ResourceManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.SceneManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ButtonControllers;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Tutorial;
using UnityDI;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Observable = UniRx.Observable;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Tutorial
{
    /// <summary>
    /// Контроллер окна туториала игры.
    /// </summary>
    [WindowType(SceneTypes.Game)]
    [CanvasType(typeof(MainOverlayCanvas), false)]
    public class TutorialWindow : AbstractControllerManager
    {
        #region Fields

        /// <summary>
        /// Every tween of the current chained tutorial, added as each stage is created, so the
        /// magnifier, press-swipe-release, swipe-tap and circle tutorials can kill whichever stage
        /// is still running before they start.
        /// </summary>
        private List<Tween> _currentTutorialTweens = new List<Tween>();
        
        /// <summary>
        /// Shared hand instance used by all tutorials; null until Init's load completes, and
        /// Unity-null again once its object is destroyed, which StartFollowObjectTapTutorial checks
        /// for.
        /// </summary>
        private TutorialHandController _handController;
        private Subject<Unit> _tapSwipeFinishedSubject = new Subject<Unit>();
        /// <summary>
        /// Remaining swipe waypoints; while non-null and non-empty, Update moves the hand toward
        /// _targetPosition each frame.
        /// </summary>
        private List<Vector3> _movementPoints;
        private Vector3 _startPos;
        private Vector3 _targetPosition;
        private Subject<Unit> _swipeFinished = new Subject<Unit>();
        private Subject<Unit> _tapFinished = new Subject<Unit>();
        private Subject<Unit> _circleFinished = new Subject<Unit>();
        private Subject<Unit> _tapSwipeReleasedSubject = new Subject<Unit>();
        private Canvas _followObjectCanvas;
        private Transform _followTransform;
        private Sequence _handSequence;
        /// <summary>
        /// Loaded asset kept after Init so the hand can be instantiated again when the instance is
        /// gone.
        /// </summary>
        private TutorialHandController _handControllerPrefab;
        /// <summary>
        /// Pending one-second delay before the bounce loop starts; disposed when a new follow
        /// starts or the cursor is hidden.
        /// </summary>
        private IDisposable _danceTimer;

        #endregion

        #region Properties

        /// <summary>
        /// Injected; Init uses it to load the hand prefab, so injection has to happen before Init
        /// is called.
        /// </summary>
        [Dependency]
        public IResourceManager ResourceManager
        {
            private get;
            set;
        }

        public IObservable<Unit> SwipeFinished { get { return _swipeFinished; } }
        public IObservable<Unit> TapFinished { get { return _tapFinished; } }
        public IObservable<Unit> CircleFinished { get { return _circleFinished; } }
        /// <summary>
        /// Emits half a second after the press-swipe-release tutorial's release gesture completes.
        /// </summary>
        public IObservable<Unit> TapSwipeReleseObservable { get { return _tapSwipeReleasedSubject; } }
        public TutorialHandController HandController { get { return _handController; } }

        #endregion

        #region Public Methods

        /// <summary>
        /// Loads the hand prefab, creates an instance parented to this window with
        /// worldPositionStays false at its local origin, plays sound S0035 on every tap the hand
        /// reports for as long as this component lives, and hides the hand. The returned observable
        /// ends with one status string after these steps; Start* methods use _handController
        /// without a null check, so callers wait for it first.
        /// </summary>
        public IObservable<string> Init()
        {
            return
                ResourceManager.LoadResourceAsync<TutorialHandController>("Minigames/Tutorial/TutorialHandController")
                    .Do(controller =>
                    {
                        _handControllerPrefab = controller;
                        _handController = Instantiate(controller);
                        Transform handTransform = _handController.transform;
                        handTransform.SetParent(transform, false);
                        handTransform.transform.localPosition = Vector3.zero;
                        _handController.TapObservable.Do(_ => AudioManager.PlaySound("S0035")).Subscribe().AddTo(this);
                        SetIconActive(false);
                    }).ContinueWith(_ => Observable.Return("TutorialWindow Inited!"));
        }

        public void StartTapTutorial(Vector3 position, bool disableWhenFinished = true)
        {
            // Moves this window to the end of its parent's children so the UI draws it above its
            // siblings.
            transform.SetAsLastSibling();
            
            _handController.Transform.position = position;

            _handController.PlayArrivalParticles(position);

            // Plays a single 0.1 s tap; unlike the multi-tap tutorials, no finished subject is
            // raised afterwards.
            _handController.SingleTapGesture(tapDuration:0.1f).OnComplete(() =>
            {
            });
        }

        /// <summary>
        /// Attaches the hand to followTransform at zero local offset, unit scale and no rotation,
        /// then starts the bounce loop after one second.
        /// </summary>
        public void StartFollowObjectTapTutorial(Transform followTransform, Canvas objectCanvas = null)
        {
            // Does nothing until Init has loaded the prefab.
            if (_handControllerPrefab  == null) return;
            
            // Recreates the hand when the old instance was destroyed, for instance together with a
            // follow target it was parented under, and keeps it hidden until the bounce starts.
            if (_handController == null)
            {
                _handController = Instantiate(_handControllerPrefab);
                SetIconActive(false);
                transform.SetAsLastSibling();
            }
            
            _handController.transform.SetParent(followTransform);
            _handController.transform.localPosition = Vector3.zero;
            _handController.transform.localScale = Vector3.one;
            _handController.transform.localEulerAngles = Vector3.zero;

            // Disposing the old timer restarts the one-second delay on repeated calls instead of
            // stacking bounce loops.
            if (_danceTimer != null)
            {
                _danceTimer.Dispose();
            }
            // AddTo ties the timer to the follow target's GameObject, so destroying that object
            // cancels a pending start.
            _danceTimer = Observable.Timer(TimeSpan.FromSeconds(1f))
                .Subscribe(_ =>
                {
                    CreateDanceHelpTweener();
                }).AddTo(followTransform.gameObject);
        }

        /// <summary>
        /// Hides the hand and stops both the pending delay and the running bounce loop.
        /// </summary>
        public void HideDanceCursor()
        {
            SetIconActive(false);
            if (_danceTimer != null)
            {
                _danceTimer.Dispose();
            }
            _handSequence.Kill();
        }

        /// <summary>
        /// Places the hand at anchored offset (40, -50), shows it, and runs one cycle of 0.5 s to
        /// (0, 0) and 0.5 s back; OnComplete calls this method again, so the bounce repeats once
        /// per second until the sequence is killed. The hand is cast with as to RectTransform, so
        /// it has to be a UI object for anchoredPosition to be set.
        /// </summary>
        private void CreateDanceHelpTweener()
        {
            RectTransform handRectTransform = _handController.Transform as RectTransform;
            handRectTransform.anchoredPosition = new Vector3(40, -50, 0);
            SetIconActive(true);            
            // Killing the previous sequence keeps only one loop alive if this is entered while
            // another is running.
            if (_handSequence != null)
            {
                _handSequence.Kill();
            }
            _handSequence = DOTween.Sequence();
            _handSequence
                .Append(handRectTransform.DOAnchorPos(Vector3.zero, 0.5f))
                .Append(handRectTransform.DOAnchorPos(new Vector3(40, -50), 0.5f))
                .OnComplete(() =>
                {
                    CreateDanceHelpTweener();
                });
        }

        /// <summary>
        /// Plays the triple-tap gesture at the position and raises TapFinished when it completes.
        /// </summary>
        public void StartTrippleTapTutorial(Vector3 position, bool disableWhenFinished = true)
        {
            transform.SetAsLastSibling();
            
            _handController.Transform.position = position;

            _handController.PlayArrivalParticles(position);

            _handController.TripleTapGesture().OnComplete(() =>
            {
                _tapFinished.OnNext(Unit.Default);
            });
        }
        
        /// <summary>
        /// Like the triple-tap tutorial but delays TapFinished: with timePeriod 2, the gesture
        /// completes, a 2 s timer runs, and the timer's completion raises the event.
        /// </summary>
        public void StartTrippleTapTimed(Vector3 position, float timePeriod=0, bool disableWhenFinished = true)
        {
            transform.SetAsLastSibling();
            
            _handController.Transform.position = position;

            _handController.PlayArrivalParticles(position);

            _handController.TripleTapGesture().OnComplete(() =>
            {
                Observable.Timer(TimeSpan.FromSeconds(timePeriod)).DoOnCompleted(()=>
                {
                    _tapFinished.OnNext(Unit.Default);
                }).Subscribe();
            });
        }

        /// <summary>
        /// Same flow as the triple-tap tutorial with the four-tap gesture.
        /// </summary>
        public void StartQuadrupleTapTutorial(Vector3 position, bool disableWhenFinished = true)
        {
            transform.SetAsLastSibling();
            
            _handController.Transform.position = position;

            _handController.PlayArrivalParticles(position);

            _handController.QuadrupleTapGesture().OnComplete(() =>
            {
                _tapFinished.OnNext(Unit.Default);
            });
        }

        /// <summary>
        /// Starts a frame-driven swipe: the hand jumps to positions[0] and Update then walks it
        /// through every later point. The list is stored, not copied, and SetNextPoint removes from
        /// it, so the caller's list ends up empty. Fewer than two points only logs an error.
        /// </summary>
        public void StartSwipeTutorial(List<Vector3> positions)
        {
            transform.SetAsLastSibling();
            
            if (positions == null || positions.Count < 2)
            {
                Debug.LogError("[TutorialWindow::StartSwipeTutorial] Not enough positions to swipe");
                return;
            }

            _handController.Transform.position = positions[0];
            _handController.PlayArrivalParticles(positions[0]);
            
            _movementPoints = positions;
            _targetPosition = _movementPoints[1];
        }

        /// <summary>
        /// Kills any earlier chained tutorial, then plays a press gesture at positions[0], a 1 s
        /// OutSine move to positions[1], a 0.1 s lift gesture, and finally raises SwipeFinished.
        /// Points past index 1 are ignored.
        /// </summary>
        public void StartMagnifierTutorial(List<Vector3> positions)
        {
            transform.SetAsLastSibling();
            
            if (positions == null || positions.Count < 2)
            {
                Debug.LogError("[TutorialWindow::StartSwipeTutorial] Not enough positions to swipe");
                return;
            }
            
            _currentTutorialTweens.ForEach(x => x.Kill());
            _currentTutorialTweens.Clear();

            _handController.Transform.position = positions[0];
            
            _handController.PlayArrivalParticles(positions[0]);
            
            Tween startGesture = _handController.StartSwipeGesture()
                .OnComplete(() =>
                {
                    Tweener swipeTween = _handController.Transform.DOMove(positions[1], 1)
                        .SetEase(Ease.OutSine).OnComplete(() =>
                        {
                            Tween endGesture = _handController.EndTapGesture(tapDuration:0.1f).OnComplete(() =>
                            {
                                _swipeFinished.OnNext(Unit.Default);
                            });
                            _currentTutorialTweens.Add(endGesture);
                        });
                    _currentTutorialTweens.Add(swipeTween);
                });
            _currentTutorialTweens.Add(startGesture);
        }

        /// <summary>
        /// Same chain with a 1.5 s InOutSine move and the swipe-end gesture;
        /// TapSwipeReleseObservable fires 0.5 s after that gesture, on a timer tied to this
        /// window's GameObject.
        /// </summary>
        public void StartPressSwipeReleseTutortial(List<Vector3> positions)
        {
            transform.SetAsLastSibling();
            
            if (positions == null || positions.Count < 2)
            {
                Debug.LogError("[TutorialWindow::StartPressSwipeReleseTutortial] Not enough positions to swipe");
                return;
            }
            
            _currentTutorialTweens.ForEach(x => x.Kill());
            _currentTutorialTweens.Clear();

            _handController.Transform.position = positions[0];
            _handController.PlayArrivalParticles(positions[0]);

            Tween startGesture = _handController.StartSwipeGesture().OnComplete(() =>
            {
                Tweener swipeTween = _handController.Transform
                    .DOMove(positions[1], 1.5f)
                    .SetEase(Ease.InOutSine)
                    .OnComplete(() =>
                    {
                        Tween endGesture = _handController.EndSwipeGesture().OnComplete(() =>
                        {
                            Observable.Timer(TimeSpan.FromSeconds(0.5f)).
                                Subscribe(_ => _tapSwipeReleasedSubject.OnNext(Unit.Default)).AddTo(gameObject);
                        }); 
                        _currentTutorialTweens.Add(endGesture);
                    });
                _currentTutorialTweens.Add(swipeTween);
            });
            _currentTutorialTweens.Add(startGesture);
        }
        
        /// <summary>
        /// Moves from positions[0] to positions[1] in 1 s, taps once for 0.1 s, plays particles at
        /// positions[1], returns to positions[0] in 1 s, then raises TapFinished. No arrival
        /// particles play at the start point.
        /// </summary>
        public void StartSwipeTapTutortial(List<Vector3> positions)
        {
            transform.SetAsLastSibling();
            
            if (positions == null || positions.Count < 2)
            {
                Debug.LogError("[TutorialWindow::StartSwipeTapTutortial] Not enough positions to swipe");
                return;
            }
            
            _currentTutorialTweens.ForEach(x => x.Kill());
            _currentTutorialTweens.Clear();

            _handController.Transform.position = positions[0];

            Tweener swipeTween = _handController.Transform
                .DOMove(positions[1], 1)
                .SetEase(Ease.OutSine)
                .OnComplete(() =>
                {
                    Tween singleTapGesture = _handController.SingleTapGesture(tapDuration: 0.1f)
                        .OnComplete(() =>
                        {
                            _handController.PlayArrivalParticles(positions[1]);
                            Tweener swipeTween2 = _handController.Transform
                                .DOMove(positions[0], 1)
                                .SetEase(Ease.OutSine)
                                .OnComplete(() =>
                                {
                                    _tapFinished.OnNext(Unit.Default);
                                });
                            _currentTutorialTweens.Add(swipeTween2);
                        });
                    _currentTutorialTweens.Add(singleTapGesture);
                });
            _currentTutorialTweens.Add(swipeTween);
        }
        

        public void StartCircleTutorial(Vector3 position, float radius, float cycles)
        {
            // Here only the hand's transform is moved to the end of its siblings, not the window.
            _handController.transform.SetAsLastSibling();
            
            _currentTutorialTweens.ForEach(x => x.Kill());
            _currentTutorialTweens.Clear();

            // First keeps only the first start notification, so particles play once, at the
            // position the gesture reports.
            _handController.GestureStartedObservable.First().Subscribe(fxPositon =>
            {
                _handController.PlayArrivalParticles(fxPositon);
            });
            
            // CircleFinished fires when the hand's circle tween around position completes.
            Tween tween = _handController.CircleGesture(position, radius, cycles)
                .OnComplete(() =>
                {
                    _circleFinished.OnNext(Unit.Default);
                });
                        
            _currentTutorialTweens.Add(tween);
        }

        /// <summary>
        /// Shows or hides the hand; the same effect as SetIconActive, callable from outside.
        /// </summary>
        public void ToggleHelp(bool isActive)
        {
            if (_handController != null)
            {
                _handController.gameObject.SetActive(isActive);
            }
        }

        #endregion

        #region MonoBehaviour

        /// <summary>
        /// Runs the frame-driven swipe and the follow mode; both can act in one frame, with the
        /// follow position applied last.
        /// </summary>
        private void Update()
        {
            if (_movementPoints != null && _movementPoints.Count > 0)
            {
                var direction = (_targetPosition - _handController.Transform.position);
                direction.Normalize();
                // Moves 170 units per second toward the target; at 60 fps that is about 2.8 units
                // per frame, under the 5-unit arrival radius checked below.
                _handController.Transform.position += direction * (170 * Time.deltaTime);

                if (Vector3.Distance(_handController.Transform.position, _targetPosition) > 5)
                {
                    return;
                }

                SetNextPoint();
            }

            if (_followTransform == null)
            {
                return;
            }
            
            // Without a canvas the follow target's world position is used as it is; with one, it
            // is projected to screen space through that canvas's world camera.
            Vector3 position = _followObjectCanvas == null ? _followTransform.position : _followObjectCanvas.worldCamera.WorldToScreenPoint(_followTransform.position);

            _handController.Transform.position = position;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Drops the point just reached. With points A, B, C: reaching B leaves [B, C] and targets
        /// C; reaching C leaves [C], so both swipe subjects fire and the list is cleared, which
        /// stops Update's movement.
        /// </summary>
        private void SetNextPoint()
        {
            _movementPoints.RemoveAt(0);
            if (_movementPoints.Count <= 1)
            {
                _swipeFinished.OnNext(Unit.Default);
                _tapSwipeFinishedSubject.OnNext(Unit.Default);
                _movementPoints.Clear();
                return;
            }

            _targetPosition = _movementPoints[1];
        }

        /// <summary>
        /// The null check lets this run before Init has created the hand.
        /// </summary>
        private void SetIconActive(bool isActive)
        {
            if (_handController == null)
                return;

            _handController.gameObject.SetActive(isActive);
        }

        #endregion
    }
}
