/*
 * Runs the dance minigame. It loads three button prefabs, a curvy spline container and a confetti
 * effect, then spawns one button at a time on the main camera canvas, and each button slides along
 * a random spline. A touch counts down a hit counter taken from GlobalConfig, plays confetti and
 * the dance animations, and spawns the next button; at zero the finish animations run and
 * OnFinishReady is called. A button that reaches its spline's end untouched is replaced after one
 * second, and the counter stays the same. The spawn, hit and end-of-spline paths all share the
 * current button, its spline controller, animator and particles as fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.ResourceManagement;
using UniRx;
using UnityEngine;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement;
using DRARITEC.Generic.Extensions;
using DRARITEC.PatrolQuest.Assets.Scripts.Common;
using FluffyUnderware.Curvy;
using FluffyUnderware.Curvy.Controllers;
using UIManager = DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.UIManager;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Dance
{
	/// <summary>
	/// Dance minigame controller.
	/// </summary>
	[MinigameType(MinigameTypes.Dance)]
	public class DanceMinigameController : AbstractMinigameController<MinigameCharacterController>
    {
        /// <summary>
        /// Prefab of the previous button; it is left out of the next random pick, so two buttons in
        /// a row never share a prefab.
        /// </summary>
        private GameObject _lastPrefab;
        private DanceObjectButton _currentDanceButton;
        private Subject<float> _progressSubject;
        private readonly List<GameObject> _danceObjectPrefabs = new List<GameObject>();
        private Animator _buttonAnimator;
        private ParticleSystem _particles;
        private DanceCurvyContainer _curvyContainer;
        private readonly Subject<Unit> _startTutorialEventSubject = new Subject<Unit>();
        /// <summary>
        /// An AsyncSubject replays its single value to subscribers that arrive after it completes,
        /// so PrepareMinigame's wait works whether the container loads before or after the button
        /// prefabs.
        /// </summary>
        private readonly AsyncSubject<Unit> _curvyContainerLoaded = new AsyncSubject<Unit>();

        /// <summary>
        /// On tutorial start observable.
        /// </summary>
        private IObservable<Unit> TutorialStartObservable
        {
            get { return this._startTutorialEventSubject; }
        }

        private SplineController _currentSplineController;
        private GameObject RandomDanceButtonPrefab
        {
            get
            {
                // Reading this property records the pick in _lastPrefab. With prefabs 0, 1 and 2
                // where 1 was used last, the choice is between 0 and 2.
                var resultList = _danceObjectPrefabs.Where(button => !button.Equals(_lastPrefab));
                var result = resultList.RandomElement();
                _lastPrefab = result;
                return result;
            }
        }

        /// <summary>
        /// ParticleSystems of the confetti instances, one per DanceBoneTrigger; every hit plays all
        /// of them.
        /// </summary>
        private List<ParticleSystem> _confettyPatycleFx = new List<ParticleSystem>();

        protected override IObservable<string> PrepareMinigame()
        {
            // Completes with one message once all three button prefabs report back and the curvy
            // container has loaded; the confetti container loads alongside and is not awaited here.
            return Observable.Create<string>(observer =>
            {
                // Receives one value for each prefab load, true or false, so the third value means
                // every load has reported back.
                var subject = new Subject<bool>();

                CreateDanceCurvyContainer();
                CreateConfettyFxContainer();
                _danceHitPoint = GlobalConfig.DanceHitPoint;
                CharacterController.ChatacterPlayAnimationEvent(0);
                _objectAnimator = MinigameObject.GetComponentInChildren<MinigameDanceObjectAnimator>();
                // Without the animator nothing is emitted, so the minigame never reports itself
                // prepared, while the container loads started above keep running.
                if (_objectAnimator == null)
                {
                    Debug.LogError("Object animator script not found!");
                    return Disposable.Empty;
                }

                UIManager.CloseCharacterSelectionWindow.First().Subscribe(_ =>
                {
                    OnCloseCharacterSelectionWindow();
                }).AddTo(this);
                

                for (var i = 0; i < 3; i++)
                {
                    // Loads the prefabs with suffixes 0, 1 and 2. A failed load still reports
                    // false, so the report count reaches three even though the list then holds
                    // fewer prefabs.
                    ResourceManager.LoadResourceAsync<GameObject>("Minigames/Common/DanceObjectMinigame" + i)
                        .Subscribe(magicBallPrefab =>
                        {
                            if (magicBallPrefab)
                            {
                                _danceObjectPrefabs.Add(magicBallPrefab);
                                subject.OnNext(true);
                            }
                            else
                            {
                                subject.OnNext(false);
                            }
                        })
                        .AddTo(this);
                }

                // Each finished tutorial tap restarts the follow-object tutorial on whichever
                // button is current.
                TutorialWindow.TapFinished.Subscribe(_ => { ApplyHelp(); }).AddTo(this);

                // Skip(2) drops the first two load reports, so the third report, true or false,
                // goes on to wait for the curvy container before the first button is spawned.
                return subject
                    .Skip(2)
                    .SelectMany(_ => _curvyContainerLoaded)
                    .Subscribe(_ =>
                    {
                        CreateDanceObject();
                        observer.OnNext("Minigame prepared");
                        observer.OnCompleted();
                    });
            });
        }

        private void OnCloseCharacterSelectionWindow()
        {
            var animators = MinigameObject.GetComponentsInChildren<RandomTransitionAnimator>();

            if (animators.Length == 0)
                return;
        
            foreach (var randomTransitionAnimator in  animators)
            {
                randomTransitionAnimator.StartTransition();
            }

        }

        private void CreateDanceCurvyContainer()
        {
            ResourceManager.LoadResourceAsync<GameObject>("Minigames/Common/DanceCurvyContainer")
                .Subscribe(danceCurvyContainerPrefab =>
                {
                    if (danceCurvyContainerPrefab)
                    {
                        var sample = InstanceObjectToCameraCanvas(danceCurvyContainerPrefab);

                        _curvyContainer = sample.GetComponent<DanceCurvyContainer>();
                        // Completing the AsyncSubject releases the wait in PrepareMinigame; if
                        // this prefab fails to load, it never completes and no button is ever
                        // spawned.
                        _curvyContainerLoaded.OnNext(Unit.Default);
                        _curvyContainerLoaded.OnCompleted();
                    }
                    else
                    {
                        Debug.LogError("[DanceMinigameController::CreateDanceCurvyContainer] Curvy container not found!");
                    }
                })
                .AddTo(this);
        }
        private void CreateConfettyFxContainer()
        {
            ResourceManager.LoadResourceAsync<GameObject>("Minigames/Common/Confetti_FX")
                .Subscribe(confettyPrefab =>
                {
                    if (confettyPrefab)
                    {
                        var dachBallons =  MinigameObject.transform.GetComponentsInChildren<DanceBoneTrigger>();

                        if (dachBallons == null)
                        {
                            Debug.LogError("DanceBoneTrigger not found");
                            return;    
                        }
                        
                        // Each DanceBoneTrigger gets its own confetti instance at its local origin
                        // with unit scale; if the prefab fails to load, the list stays empty and
                        // hits show no confetti.
                        foreach (var dachBallon in dachBallons)
                        {
                            var sample = GameObject.Instantiate(confettyPrefab);
                            sample.name = confettyPrefab.name;
                            sample.transform.SetParent(dachBallon.transform);
                            sample.transform.localScale = Vector3.one;
                            sample.transform.localPosition = Vector3.zero;

                            _confettyPatycleFx.Add(sample.GetComponent<ParticleSystem>());
                        }
                       
                    }
                    else
                    {
                        Debug.LogError("[DanceMinigameController::CreateDanceCurvyContainer] Curvy container not found!");
                    }
                })
                .AddTo(this);
        }
        /// <summary>
        /// Places a new instance as the last child of the main camera canvas, at its local origin
        /// with unit scale; the curvy container and every button are created through here.
        /// </summary>
        private GameObject InstanceObjectToCameraCanvas(GameObject prefab)
        {
            GameObject sample = Instantiate(prefab);
            sample.transform.SetParent(UIManager.GetCanvas<MainCameraCanvas>().Canvas.transform);
            sample.transform.SetAsLastSibling();
            sample.transform.localScale = Vector3.one;
            sample.transform.localPosition = Vector3.zero;
            return sample;
        }

        public override void ClearResources()
        {
            _objectAnimator.DeactivateDaceEffectEffectAfterWin();
            Destroy(_curvyContainer.gameObject);
            if (_currentDanceButton != null)
            {
                Destroy(_currentDanceButton.gameObject);
            }
            this._startTutorialEventSubject.OnCompleted();
            ResultLastDanceButton();
            base.ClearResources();
        }

        /// <summary>
        /// Retires the live button. Its spline movement stops and it is destroyed after one second,
        /// so it stays visible while the next one appears; clearing the field lets later calls skip
        /// it.
        /// </summary>
        private void ResultLastDanceButton()
        {
            if (_currentDanceButton != null)
            {
                _currentSplineController.Stop();
                Destroy(_currentDanceButton.gameObject, 1);
                _currentDanceButton = null;
            }
        }
        
        /// <summary>
        /// Spline and animator speeds start at 0, which holds the button on the first frame of its
        /// show animation. After ShowAnimationTime the animation runs; after ShowTrailTime the
        /// button moves at DanceButtonSpeed, its trail appears and the tutorial is applied.
        /// </summary>
        private void CreateDanceObject()
        {
            ResultLastDanceButton();
            var sample = InstanceObjectToCameraCanvas(RandomDanceButtonPrefab);
            _currentDanceButton = sample.GetComponent<DanceObjectButton>();
            _currentDanceButton.ActionOnComplete += OnHitDance;
            _buttonAnimator = _currentDanceButton.transform.GetComponent<Animator>();
            _particles = _currentDanceButton.transform.GetComponent<ParticleSystem>();

            _currentSplineController = _currentDanceButton.GetComponent<SplineController>();
            // This assumes the curvy container has finished loading; PrepareMinigame awaits its
            // load.
            var randomSpline = _curvyContainer.GetRandomCurvySpline;
            _currentSplineController.Spline = randomSpline;
            _currentSplineController.OrientationMode = CurvyController.OrientationModeEnum.None;
            _currentSplineController.Speed = 0;
            _buttonAnimator.speed = 0;

            // Each spawned button has its own SplineController, so this listener is added once per
            // button.
            _currentSplineController.OnEndReached.AddListener((argument) => { OnTweenerComplete(); });

            _buttonAnimator.Play(GlobalConfig.ShowAnimation);
            _particles.Play();
            Observable.Timer(TimeSpan.FromSeconds(GlobalConfig.ShowAnimationTime))
                .Subscribe(_ => { _buttonAnimator.speed = 1; })
                .AddTo(this.gameObject);
            
            Observable.Timer(TimeSpan.FromSeconds(GlobalConfig.ShowTrailTime))
                .Subscribe(_ =>
                {
                    _currentSplineController.Speed = GlobalConfig.DanceButtonSpeed;
                    _currentDanceButton.Trail.gameObject.SetActive(true);
                    ApplyHelp();
                })
                .AddTo(this.gameObject);
            AudioManager.PlaySound("S0055");
        }

        /// <summary>
        /// Runs when a button reaches the end of its spline without being touched. The hit counter
        /// stays as it is, the press animation plays, and a replacement spawns one second later.
        /// </summary>
        private void OnTweenerComplete()
        {
            ResetDanceHelpTweener();
            SetTrailSlowlyEffect();
            _currentSplineController.Stop();
            _buttonAnimator.Play(GlobalConfig.PressAnimation);
            Observable
                .Timer(TimeSpan.FromSeconds(1))
                .Subscribe(_ => { CreateDanceObject(); })
                .AddTo(this.gameObject);
        }

        /// <summary>
        /// Points the follow-tap tutorial at the current button on the main camera canvas. It is
        /// called when the button starts moving and again after each finished tutorial tap.
        /// </summary>
        protected override void ApplyHelp()
        {
            base.ApplyHelp();
            TutorialWindow.StartFollowObjectTapTutorial(this._currentDanceButton.transform,
                UIManager.GetCanvas<MainCameraCanvas>().Canvas);
        }

        private int _danceHitPoint;
        private MinigameDanceObjectAnimator _objectAnimator;

        /// <summary>
        /// DanceObjectButton reports a touch at most once per button. With DanceHitPoint 3 the
        /// counter goes from 3 to 2 to 1, and each of those hits spawns a new button; the third hit
        /// reaches 0 and finishes instead. A start value of 0 or less finishes on the first hit.
        /// </summary>
        private void OnHitDance()
        {
            AudioManager.PlaySound("S0013");
            ResetDanceHelpTweener();
            ResetHelp();
            _danceHitPoint--;
            _currentSplineController.Stop();
            SetTrailSlowlyEffect();
            _buttonAnimator.Play(GlobalConfig.PressAnimation);
            
            CharacterController.ChatacterPlayAnimationEvent(0);

            foreach (var particleSystem in _confettyPatycleFx)
            {
                particleSystem.Play();
            }
            
            _objectAnimator.SetAnimationTrigger(MinigameType);
            if (_danceHitPoint <= 0)
            {
                StopHelp();
                _objectAnimator.SetFinish();
                CharacterController.ChatacterPlayAnimationFinish();
                OnFinishReady();
            }
            else
            {
                // The new button is created at once, and CreateDanceObject retires this one with a
                // one-second delay.
                CreateDanceObject();
            }
        }

        /// <summary>
        /// Cuts the trail's lifetime to a third, so 0.6 s becomes about 0.2 s, then hides it after
        /// ShowTrailTime; the local copy makes the timer act on this button even if another one is
        /// current by then.
        /// </summary>
        void SetTrailSlowlyEffect()
        {
            var danceButton = _currentDanceButton;
            danceButton.Trail.time *= 0.33f;
            Observable.Timer(TimeSpan.FromSeconds(GlobalConfig.ShowTrailTime))
                .Subscribe(_ =>
                {
                    // Unity's overloaded equality treats a destroyed object as null, so the timer
                    // skips a button that was already destroyed.
                    if (danceButton != null)
                        danceButton.Trail.gameObject.SetActive(false);
                })
                .AddTo(this.gameObject);
        }

        private bool _tutorialVoicePlayed;
    }
}
