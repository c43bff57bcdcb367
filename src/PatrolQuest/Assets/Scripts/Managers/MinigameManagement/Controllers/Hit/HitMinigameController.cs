using System;
using DG.Tweening;
using System.Linq;
using UnityEngine;
using UniRx;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.FireControl;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Light;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Hit
{
    /// <summary>
    /// Hit minigame controller
    /// 0. Receive minigame call from MinigameManager
    /// 1. Create minigame object
    /// 2. Create minigame character
    /// 3. Proceed minigame
    /// 4. Finish minigame by calling Finish method
    /// </summary>
    [MinigameType(MinigameTypes.Hit)]
    public class HitMinigameController : AbstractMinigameController<HitMinigameVaryaAnimationEvent>
    {
        [SerializeField]
        private bool isRepairDevice;

        private bool _isRealyRepair;

        private int _objectsHp;                                //How many time object should be hit
        private bool _isColdDown;                               //Hit click cold down animation
        private FireControlColliders _clickHandler;              //Prefub wich have collider and handle player interection
        private MinigameHitObjectAnimator _objectAnimator;      //Controll animation of minigeme object

        /// <summary>
        /// Needs a FireControlColliders somewhere under the parent; without it the observable never
        /// emits or completes.
        /// </summary>
        protected override IObservable<string> PrepareMinigame()
        {
            return Observable.Create<string>(observer =>
            {
                //Init hit count
                _objectsHp = GlobalConfig.HitCount;
                //Find target plane
                _clickHandler = transform.parent.GetComponentInChildren<FireControlColliders>();

                if (_clickHandler == null) // if not found, then error
                {
                    Debug.LogError($"[{nameof(HitMinigameController)}::PrepareMinigame] Failed to get TargetPlane.");
                    return Disposable.Empty;
                }
                //Subscribe to click event
                _clickHandler.OnClickElement += OnClick;

                //Get minigame object animator
                _objectAnimator = this.MinigameObject.transform.GetComponentInChildren<MinigameHitObjectAnimator>();

                // Damage is counted on the character's hit animation event, not on the tap, so a
                // tap whose animation never reaches the event deals no damage.
                CharacterController.OnHit += AnimationEventOnHit;                                 //Subscribe to hit event
                CharacterController.OnBlock += AnimationEventOnBlock;                                   //Subscribe to block event
                
                    //Isrealy repair
                    if (isRepairDevice)
                {
                    _isRealyRepair = SaveData.LevelProgress.GetDeviceRepair;
                }

                //Init device repair elements
                RepairDeviceInit();

                //Start device repair sound
                if (MinigameObject.name.ToLower().Contains("device") && _isRealyRepair)
                {
                    AudioManager.PlayLooped("S0056");
                }

                TutorialWindow.TapFinished.Subscribe(_ =>
                {
                    ApplyHelp();
                }).AddTo(this);

                //Set minigame prepared, ready to start
                observer.OnNext("Minigame prepared");
                observer.OnCompleted();

                return Disposable.Empty;
            });
        }

        /// <summary>
        /// Repair mode only: loads the repair effects into the click handler and shows them all.
        /// </summary>
        private void RepairDeviceInit()
        {

            if (!_isRealyRepair)
            {
                return;
            }

            _clickHandler.LoadEffectContainer(ResourceManager, "Minigames/Common/RepairEffectPrefab");
            foreach (var effect in _clickHandler.Effects.Values)
            {
                effect.SetActive(true);
            }

        }

        private void AnimationEventOnBlock()
        {
            _objectAnimator.SetBlockTrigger();
        }

        /// <summary>
        /// Each hit event takes one HP; with a hit count of 4, the fourth hit brings HP to 0 and
        /// finishes the game.
        /// </summary>
        private void AnimationEventOnHit()
        {
            //Play hit sound
            AudioManager.PlaySound("S0022");

            _objectsHp--;


            //Shake them all
            if (!_isRealyRepair)
            {
                _objectAnimator.PlayAnimation(_objectsHp);
            }
                

            // Compares with <= so extra hit events that come after zero still end up at Finish.
            if (_objectsHp <= 0)
            {
                //Unsubscribe from events
                _clickHandler.OnClickElement -= OnClick;

                Finish();
            }
        }

        protected override void ApplyHelp()
        {
            base.ApplyHelp();
            // Uses the second effect as the hint position, so the handler must hold at least two
            // effects or this throws.
            var fx = _clickHandler.Effects.Values.ToArray()[1];
            if (fx != null)
            {
                TutorialWindow.StartQuadrupleTapTutorial(Camera.main.WorldToScreenPoint(fx.transform.position), false);
            }
        }

        /// <summary>
        /// Click cold down timer
        /// </summary>
        /// <param name="collider"></param>
        private void OnClick(ColliderProxy collider)
        {
            // Taps during the cooldown are dropped; the flag clears after the configured cooldown
            // time, so one tap starts at most one hit animation.
            if (_isColdDown)
                return;

            _isColdDown = true;

            //Play hit animation
            CharacterController.ChatacterPlayAnimationEvent(0);
            ResetHelp();

            Observable.Timer(TimeSpan.FromSeconds(GlobalConfig.ColddownAnimation)).Subscribe(_ =>
            {
                _isColdDown = false;
            }).AddTo(gameObject);
        }


        /// <summary>
        /// Stops the repair loop and hides the effects before reporting the finish.
        /// </summary>
        private void Finish()
        {
            //Stop device repair sound
            AudioManager.StopLooped("S0056");

            if (_isRealyRepair)
            {
                foreach (var effect in _clickHandler.Effects.Values)
                {
                    effect.SetActive(false);
                }
            }

            //Minigame finished
            OnFinishReady();
        }

        public override void ClearResources()
        {
            _clickHandler.ClearInstanceEffects();

            if (_objectAnimator != null)
            {
                _objectAnimator.SetFinish();
            }

            base.ClearResources();
        }
    }
}
