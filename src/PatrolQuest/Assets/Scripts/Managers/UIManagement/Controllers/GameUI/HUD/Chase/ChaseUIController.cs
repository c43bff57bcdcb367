/*
 * Moves the chased object during a chase task and shows the HUD arrow that points to it. It spawns
 * the task's chase object. Each game speed change picks a target point and a speed in Move, and
 * Update steps the object toward that target every frame while the controller is active. Minigame
 * events pull the object away and later put it back at the far point. Once the characters reach
 * the finish trigger, a finish behaviour on that trigger takes over; when it reports the win, the
 * game pauses and the win-sequence and chase-finished signals fire, in that order.
 */
using System;
using DG.Tweening;
using DRARITEC.PatrolQuest.Assets.Scripts.Configs;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.GameManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.LocationManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.LocationManagement.Controllers;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.SceneManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.VictoryUI;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;
using UniRx;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI.HUD.Chase
{
    [CanvasType(typeof (MainCameraCanvas))]
    [WindowType(SceneTypes.Game)]
    public class ChaseUIController : AbstractControllerManager
    {
        /// <summary>
        /// Game speed level at which the chased object comes back toward the characters; any other
        /// level sends it toward the far point.
        /// </summary>
        private const int _maxSpeed = 2;

        /// <summary>
        /// Units per second per speed step; Move shows the speeds that result.
        /// </summary>
        private const float _speedMultiplier = 6;

        [SerializeField]
        private Image _chasedObjectIcon;

        /// <summary>
        /// The far point is 60 units right of the characters' front, and the near point starts at
        /// the front. Update moves the object between them, and GetNormalizedCharacterPosition maps
        /// its x onto 0..1.
        /// </summary>
        private Vector3 _farPosition;
        private Vector3 _nearPosition;

        /// <summary>
        /// Once StartFinishSequence sets this, SwitchDirectionIconState ignores every later call,
        /// so the arrow keeps its last state.
        /// </summary>
        private bool _isAutoplay = false;
        /// <summary>
        /// Gates Update. It is cleared while a minigame runs, after the win, and while a finish
        /// behaviour has taken player input away.
        /// </summary>
        private bool _isActive;

        private float _speed;

        /// <summary>
        /// Each subject emits one value and then completes inside WinConditionObservable, so
        /// subscribers hear each signal at most once.
        /// </summary>
        private Subject<Unit> _startWinSequenceSubject = new Subject<Unit>();
        private Subject<Unit> _chaseFinishedSubject = new Subject<Unit>();

        private Tween _moveTweener;
        private Vector3 _dirVector;
        /// <summary>
        /// Vector3.zero means there is no target yet, and Update does nothing until Move sets one.
        /// </summary>
        private Vector3 _targetPosition;

        private ChaseObject _currentChaseObject;
        private ChaseArrowController _chaseArrow;

        [Dependency]
        public GlobalConfig Config { private get; set; }

        [Dependency]
        public GameManager GameManager { private get; set; }

        [Dependency]
        public TasksManager TaskManager { private get; set; }

        [Dependency]
        public LocationManager LocationManager { private get; set; }

        [Dependency]
        public MinigameManager MinigameManager { private get; set; }

        [Dependency]
        public CharacterManager CharacterManager { private get; set; }

        public IObservable<Unit> StartWinSequenceObservable
        {
            get { return _startWinSequenceSubject; }
        }

        public IObservable<Unit> ChaseFinishedObservable
        {
            get { return _chaseFinishedSubject; }
        }

        public override void OnComponentsInitialized()
        {
            _chasedObjectIcon.gameObject.SetActive(false);
            
            _currentChaseObject = Instantiate(TaskManager.SelectedTask.ChaseObject);
            _currentChaseObject.Init();

            // Relies on ChaseArrowInitializer having already stored _chaseArrow.
            _chaseArrow.SetIcon(_currentChaseObject.ArrowImage);

            // Must be set before Init(true) below, which places the object at _nearPosition.
            _farPosition = CharacterManager.CharactersFrontPosition + Vector3.right * 60;
            _nearPosition = CharacterManager.CharactersFrontPosition;

            GameManager.SpeedChangedObservable
                   .Do(speed => Move(speed))
                   .Subscribe()
                   .AddTo(this);

            // The arrow is the opposite of the object's visibility: it is shown while the chased
            // object is hidden and hidden while the object is shown.
            _currentChaseObject.ChaseObjectVisibilityChangedObservable
                   .Do(isActive => SwitchDirectionIconState(!isActive))
                   .Subscribe()
                   .AddTo(this);

            // After a minigame, Init(false) puts the object back at the far point with no target,
            // so it waits for the next speed change.
            MinigameManager.MinigameFinishedObservable
                   .Do(_ => Init(false))
                   .Subscribe()
                   .AddTo(this);

            // Placing a minigame pulls the object away, and starting it hides the arrow.
            MinigameManager.MinigamePlacedObservable
                   .Do(_ => ResetToMinigame())
                   .Subscribe()
                   .AddTo(this);

            MinigameManager.MinigameStartedStartedObservable
                   .Do(_ => SwitchDirectionIconState(false))
                   .Subscribe()
                   .AddTo(this);

            Init(true);

            base.OnComponentsInitialized();
        }

        [Initializer]
        private void ChaseArrowInitializer(ChaseArrowController controller)
        {
            _chaseArrow = controller;
        }

        public void StartFinishSequence(VictoryWindowTrigger finishChaseObject)
        {
            // Waits only for the first character to enter the trigger, then switches to the finish
            // behaviour's win stream.
            finishChaseObject.OnCharacterTriggerEnter
                .FirstOrDefault()
                .ContinueWith(_ =>
                {
                    // The arrow must be hidden before _isAutoplay is set, because
                    // SwitchDirectionIconState ignores calls after that.
                    SwitchDirectionIconState(false);
                    _isAutoplay = true;
                    return WinConditionObservable(finishChaseObject);
                })
                .Subscribe();
        }

        public void StartMoving()
        {
            // Speed 0 targets the far point, so the object starts running away at 12 units per
            // second.
            Move(0);
        }

        public float GetNormalizedCharacterPosition()
        {
            // Example: an x 30 units past near, with far 60 units away, gives 0.5. Positions
            // behind near clamp to 0 and positions past far clamp to 1. When
            // WinConditionObservable moves _nearPosition, the scale shifts with it.
            return Mathf.Clamp01((_currentChaseObject.Character.position.x - _nearPosition.x) / (_farPosition.x - _nearPosition.x));
        }

        private IObservable<Unit> WinConditionObservable(VictoryWindowTrigger finishChaseObject)
        {
            // The finish behaviour must sit on the same GameObject as the trigger.
            var finishBehaviour = finishChaseObject.gameObject.GetComponent<AbstractChaseFinishBehaviour>();

            _nearPosition = CharacterManager.CharactersChaseEndPosition + Vector3.left * _currentChaseObject.CatchPositionOffsetX;
            // When the behaviour moves the character itself, Update is switched off until the
            // behaviour signals that input is back.
            _isActive = !finishBehaviour.IsDisablingPlayerInput;
            finishBehaviour.PlayerInputChangedObservable
                .Do(isInputActivated => _isActive = isInputActivated)
                .Subscribe();

            finishBehaviour.EnableAdditionalIconObservable
                .Do(_ =>
                {
                    _chasedObjectIcon.gameObject.SetActive(true);
                    _chasedObjectIcon.sprite = _currentChaseObject.VictoryImage;
                })
                .Subscribe();

            var locationController = (LocationController)LocationManager.LocationController;
            finishBehaviour.Init(_currentChaseObject, _farPosition, _nearPosition, locationController.GroundTransform);
            finishBehaviour.StartWinSequence();
            // Runs when the behaviour completes its win subject. A win value that never completes
            // would not trigger it.
            return finishBehaviour.WinConditionObservable.DoOnCompleted(() =>
            {
                _startWinSequenceSubject.OnNext(Unit.Default);
                _startWinSequenceSubject.OnCompleted();

                GameManager.Pause();
                _isActive = false;
                _currentChaseObject.StopChaseObjectAnimation();

                // Without a runover object the chase ends at once. Otherwise the characters first
                // move to the runover point.
                if (_currentChaseObject.RunoverObject == null)
                {
                    _chaseFinishedSubject.OnNext(Unit.Default);
                    _chaseFinishedSubject.OnCompleted();
                }
                else
                {
                    // Example: a runover object at x 20 with the characters' front at x -5 gives
                    // 25.
                    var runoverEndPosition = _currentChaseObject.RunoverObject.position.x + Mathf.Abs(CharacterManager.CharactersFrontPosition.x);
                    CharacterManager.MoveCharacters(0.75f, 0.5f);
                    CharacterManager.MoveCharactersToChaseEndPosition(runoverEndPosition).DoOnCompleted(() =>
                    {
                        _chaseFinishedSubject.OnNext(Unit.Default);
                        _chaseFinishedSubject.OnCompleted();
                    }).Subscribe();
                }
            });
        }

        private void Init(bool firstInit)
        {
            // Re-enables Update but clears the target, so nothing moves until Move runs.
            _isActive = true;

            _targetPosition = Vector3.zero;
            SwitchDirectionIconState(true);

            if (firstInit)
                _currentChaseObject.Character.localPosition = _currentChaseObject.FlyingObject ? _nearPosition : _nearPosition;
            else
                _currentChaseObject.Character.localPosition = _farPosition;
        }

        private void Move(int speed)
        {
            if (_moveTweener != null && _moveTweener.IsPlaying()) return;

            // Worked speeds: level 2 gives 6*2 = 12 toward near; level 1 gives (2-1)*6-1 = 5
            // toward far; level 0 gives 12 toward far.
            if (speed == _maxSpeed)
            {
                _speed = _speedMultiplier * _maxSpeed;
                _targetPosition = _nearPosition;
            }
            else
            {
                _speed = (_maxSpeed - speed) * _speedMultiplier - speed;
                _targetPosition = _farPosition;
            }
        }

        private void Update()
        {
            // Also stops once the object is within 10 units of the target (a squared distance
            // under 100).
            if (_targetPosition == Vector3.zero || !_isActive) return;

            var deltaPosition = _targetPosition - _currentChaseObject.Character.position;
            var sqrDist = Vector3.SqrMagnitude(deltaPosition);
            if (sqrDist < 100)
                return;

            _dirVector = Vector3.Normalize(deltaPosition);

            // Multiplying by smoothDeltaTime makes _speed a distance per second rather than per
            // frame.
            _currentChaseObject.Character.position += _dirVector * _speed * Time.smoothDeltaTime;
        }

        private void ResetToMinigame()
        {
            _isActive = false;

            // Runs as a tween because Update is now off. It eases in over Config.ChaseExitTime
            // seconds.
            _currentChaseObject.Character.DOMoveX(_farPosition.x, Config.ChaseExitTime)
               .SetEase(Ease.InQuart);
        }

        private void SwitchDirectionIconState(bool isActive)
        {
            if (_isAutoplay) return;

            _chaseArrow.gameObject.SetActive(isActive);
        }
    }
}
