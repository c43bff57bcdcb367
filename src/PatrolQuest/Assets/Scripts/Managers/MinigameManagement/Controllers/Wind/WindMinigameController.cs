/*
 * Runs the wind minigame: preparing it finds the informer on the minigame object, places a
 * tap-to-fill WindSymbol over that object and links the symbol's fill to staged particle objects.
 * The first fill past one stage starts the object's wind reaction, the character animation and a
 * looped sound. A full symbol sets _isFinishing, and the next wind_active animation event then
 * shoots the wind and plays the informer's finish. The informer's finished signal stops the sound,
 * ends the character animation and calls OnFinishReady.
 */
using System;
using System.Linq;
using UniRx;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Wind
{
    [MinigameType(MinigameTypes.Wind)]
    public class WindMinigameController : AbstractMinigameController<MinigameCharacterController>
    {
        [SerializeField] WindSymbol _symbol;
        [SerializeField] GameObject[] particleObjects;

        bool _isFinishing;
        /// <summary>
        /// Fill fraction per particle stage, 1 / particleObjects.Length; four objects give 0.25.
        /// </summary>
        float _singleWindEnableValue;
        WindSymbol _windSymbol;
        WindMinigameInformer _minigameInformer;
        AnimationUtility.AnimationEventsListener _characterEventsListener;

        public override void ClearResources() {
            Destroy(_windSymbol.gameObject);
            Destroy(gameObject);

            base.ClearResources();
        }

        protected override IObservable<string> PrepareMinigame() {
            return Observable.Create<string>(observer => {
                Debug.Log("Start minigame WindMinigame");
                var canvas = UIManager.GetCanvas<UIManagement.MainOverlayCanvas>().Canvas;

                _minigameInformer = MinigameObject.GetComponentInChildren<WindMinigameInformer>();
                // Init must come before the subscriptions below, because it replaces the
                // shot-explosion subject that the later subscription attaches to.
                _minigameInformer.Init();

                _windSymbol = Instantiate(_symbol);
                _windSymbol.Init(GlobalConfig, GetCharacterType());
                _windSymbol.transform.SetParent(canvas.transform);
                // As the first sibling, the symbol is drawn behind the canvas's other children.
                _windSymbol.transform.SetAsFirstSibling();
                // The informer's anchor is projected from world to screen space. The local z is
                // then zeroed so the symbol lies in the canvas plane.
                var objectPointX = Camera.main.WorldToScreenPoint(_minigameInformer.ObjectPosition).x;
                var objectPointY = Camera.main.WorldToScreenPoint(_minigameInformer.ObjectPosition).y;
                _windSymbol.transform.position = new Vector3(objectPointX, objectPointY, 0f);
                _windSymbol.transform.localPosition = new Vector3(_windSymbol.transform.localPosition.x, _windSymbol.transform.localPosition.y, 0);
                _windSymbol.transform.localScale = Vector3.one;

                _singleWindEnableValue = 1f / particleObjects.Length;

                _windSymbol.Init(GlobalConfig, GetCharacterType());
                _windSymbol.FillAmountObservable
                           .Do(OnSymbolFillValueChanged)
                           .DoOnCompleted(StartFinishAnimation)
                           .Subscribe();

                // Fires once, on the first value above one stage, for example above 0.25 with four
                // particle objects.
                _windSymbol.FillAmountObservable
                           .First(value => value > _singleWindEnableValue)
                           .Subscribe(_ =>
                           {
                               _minigameInformer.SetMinigameObjectWindAnimation();
                               CharacterController.ChatacterPlayAnimationEvent(0);
                               AudioManager.PlayLooped("S0024");
                           });

                TutorialWindow.TapFinished
                              .Subscribe(_ => ApplyHelp())
                              .AddTo(this);

                _windSymbol.PointerDownObservable
                           .Do(_ => ResetHelp())
                           .Subscribe();

                // All stages start hidden; OnSymbolFillValueChanged reveals them as the fill
                // grows.
                Array.ForEach(particleObjects, x => {
                    x.SetActive(false);
                });

                _characterEventsListener = CharacterController.gameObject.AddComponent<AnimationUtility.AnimationEventsListener>();
                var characterAnimationLength = CharacterController.GetAnimationClipLength("wind_active");
                // Fires 1.5 s before the end of the character's wind_active clip on every pass of
                // that clip, but does nothing until the symbol is full. Clearing _isFinishing
                // afterwards makes the shot and the finish happen only once.
                _characterEventsListener.AddAnimationEvent("wind_active", characterAnimationLength - 1.5f, () =>
                {
                    if (!_isFinishing)
                    {
                        return;
                    }

                    AudioManager.PlaySound("S0063");
                    // Turning off looping on the last stage's particle systems lets them run out
                    // instead of repeating.
                    Array.ForEach(particleObjects[particleObjects.Length - 1].GetComponentsInChildren<ParticleSystem>(), x =>
                    {
                        x.loop = false;
                    });
                    _minigameInformer.Shoot(CharacterController.CharacterPosition.position, _minigameInformer.ObjectPosition);
                    _minigameInformer.PlayFinishAnimation();
                    _isFinishing = false;
                });

                _minigameInformer.AnimationFinishedObservable
                          .Subscribe(_ =>
                          {
                              AudioManager.StopLooped("S0024");
                              CharacterController.ChatacterPlayAnimationFinish();
                              OnFinishReady();
                          });

                _minigameInformer.ShotExplosionObservable
                                .Subscribe(_ => AudioManager.PlaySound("S0025"));

                UIManager.CloseCharacterSelectionWindow.First()
                         .Subscribe(_ => OnCloseCharacterSelectionWindow())
                         .AddTo(this);

                observer.OnNext("Minigame prepared");
                observer.OnCompleted();

                return Disposable.Empty;
            });
        }

        void OnCloseCharacterSelectionWindow()
        {
            var transitionAnimators = MinigameObject.GetComponentsInChildren<RandomTransitionAnimator>();
            if (transitionAnimators.Length > 0)
            {
                foreach (RandomTransitionAnimator randomTransitionAnimator in transitionAnimators)
                {
                    randomTransitionAnimator.StartTransition();
                }
            }
        }

        protected override void ApplyHelp()
        {
            TutorialWindow.StartTrippleTapTimed(_windSymbol.transform.position, 1f, true);
        }

        /// <summary>
        /// Shows the highest stage the fill has reached and hides the stages below it. With three
        /// objects and a fill of 0.7, thresholds 0.33 and 0.67 are met, so index 1 is shown and
        /// index 0 hidden. Below the first threshold nothing changes, and stages above the chosen
        /// one are left as they are.
        /// </summary>
        void OnSymbolFillValueChanged(float fillAmount)
        {
            var updateIndex = -1;
            for (int i = 0; i < particleObjects.Length; i++) {
                var stageValue = _singleWindEnableValue * (i + 1);
                if (fillAmount >= stageValue) {
                    updateIndex = i;
                }
            }
            if (updateIndex == -1)
            {
                return;
            }

            for (int i = 0; i < updateIndex; i++) {
                particleObjects[i].SetActive(false);
            }
            particleObjects[updateIndex].SetActive(true);
        }

        /// <summary>
        /// Arms the finish for the next character animation event, stops the tutorial help and
        /// shows the last particle stage by passing a full fill.
        /// </summary>
        void StartFinishAnimation()
        {
            _isFinishing = true;
            StopHelp();
            OnSymbolFillValueChanged(1f);
        }
    }
}
