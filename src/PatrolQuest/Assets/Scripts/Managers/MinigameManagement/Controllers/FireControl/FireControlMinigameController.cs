/*
 * Runs the fire-extinguishing minigame. Tapping a fire collider queues it, Update hands the head
 * of the queue to the character animation one at a time, and the end of the halo animation
 * resolves a fire and checks for victory. In choke mode each fire needs several taps, one fire
 * starts out, and a repeating timer relights inactive fires. _unresolveEffects is the shared tally
 * of burning fires; when it empties, the game ends, the relight timer stops and the finish is
 * handed to the boss informer if one exists. PrepareMinigame must run first, since it finds the
 * scene parts, loads the prefabs and wires the animation events.
 */
using System.Collections.Generic;
using System.Linq;
using DRARITEC.Generic.Extensions;
using DRARITEC.PatrolQuest.Assets.Scripts.Common;
using DRARITEC.PatrolQuest.Assets.Scripts.AnimationUtility;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Light;
using UnityEngine;
using UniRx;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.FireControl
{
    [MinigameType(MinigameTypes.FireControl)]
    public class FireControlMinigameController : AbstractMinigameController<MinigameCharacterController>
    {
        private FireControlColliders _fireControl;
        /// <summary>
        /// Fires still to be put out. The game is won when this list empties, and relit fires are
        /// added back to it.
        /// </summary>
        private List<GameObject> _unresolveEffects;
        private ItemTriggerRight _itemPlaceHolder;
        /// <summary>
        /// Colliders tapped and waiting for the character animation. Only ResolveEffect adds to it,
        /// and it removes the collider first, so each collider appears at most once.
        /// </summary>
        public List<ColliderProxy> _resultFireEffectQueue = new List<ColliderProxy>();
        private FireFxTrail _fireFxTrail;
        private FireControlAnimationTrigger _animationTriggers;
        /// <summary>
        /// Repeating relight timer, created only in choke mode and disposed on victory.
        /// </summary>
        private System.IDisposable _rebornTimer;
        private GameObject _fireFlashPrefab;
        private Animator _minigameObjectAnimator;
        private FireControlMinigameInformer _bossInformer;
        /// <summary>
        /// Collider whose fire is being resolved; while it is set, Update starts no new animation.
        /// </summary>
        private ColliderProxy _currentResolvingTrigger;
        /// <summary>
        /// The collider being tapped in choke mode and the taps it still needs; both restart when a
        /// different collider is tapped.
        /// </summary>
        private ColliderProxy _selectedTrigger;
        private int _currentTriggerHp;

        public override void Update()
        {
            base.Update();
            if (_resultFireEffectQueue.Count == 0)
            {
                return;
            }
            // Only one fire resolves at a time: the next queued collider waits until
            // ResolveCurrentEffect or OnStartFireProcess clears the current one.
            if (_currentResolvingTrigger != null)
            {
                return;
            }
            PlayAnimation();
        }

        protected override void ApplyHelp()
        {
            base.ApplyHelp();
            GameObject[] effects = _fireControl.Effects.Values.ToArray();
            GameObject element = null;
            // With a single fire the help points at it; with two or more it points at the second,
            // in whatever order Effects yields them.
            if (effects.Length < 2)
            {
                element = effects[0];
            }
            else
            {
                element = effects[1];
            }
            if (element != null)
            {
                // The fire's world position is converted to screen space for the tutorial overlay.
                TutorialWindow.StartQuadrupleTapTutorial(Camera.main.WorldToScreenPoint(element.transform.position), false);
            }
        }
        
        /// <summary>
        /// Loads the trail prefab asynchronously and places it at the origin of the
        /// ItemTriggerRight child, hidden until the halo event shows it. If the placeholder is
        /// missing, nothing is instantiated.
        /// </summary>
        private void LoadEffectContainer()
        {
            ResourceManager.LoadResourceAsync<GameObject>("Minigames/Common/FireTrail")
                       .Subscribe(prefab =>
                       {
                           if (prefab)
                           {
                               _itemPlaceHolder = GetComponentInChildren<ItemTriggerRight>();
                               if (_itemPlaceHolder == null)
                               {
                                   Debug.LogError("ItemTrigger not found");
                                   return;
                               }
                               GameObject trailObject = Instantiate(prefab);
                               _fireFxTrail = trailObject.transform.GetComponent<FireFxTrail>();
                               _fireFxTrail.transform.SetParent(_itemPlaceHolder.transform);
                               _fireFxTrail.transform.localPosition = Vector3.zero;
                               _fireFxTrail.gameObject.SetActive(false);
                           }
                           else
                           {
                               Debug.LogError("Curvy container not found!");
                           }
        }).AddTo(this);
        }

        /// <summary>
        /// Keeps the flash prefab for CreateFireFlash, which needs it loaded before the first fire
        /// is resolved.
        /// </summary>
        private void LoadFireFlashEffect()
        {
            ResourceManager.LoadResourceAsync<GameObject>("Minigames/Common/FireFlash")
                           .Subscribe(prefab =>
                           {
                               if (prefab)
                               {
                                   _fireFlashPrefab = prefab;
                               }
                               else
                               {
                                   Debug.LogError("Fire flash effect not found!");
                               }
                           }).AddTo(this);
        }

        protected override IObservable<string> PrepareMinigame()
        {
            // Everything here runs synchronously on subscription and emits one message; the two
            // prefab loads started here may still be pending when it completes.
            return Observable.Create<string>(observer =>
            {
                Debug.Log("[FireControlMinigameController::PrepareMinigame] Start minigame LeverMinigame");
                _minigameObjectAnimator = MinigameObject.transform.GetComponent<Animator>();
                LoadEffectContainer();
                LoadFireFlashEffect();
                _bossInformer = MinigameObject.GetComponentInChildren<FireControlMinigameInformer>();
                // The animation event relay is added to the character; its halo and trail events
                // drive the trail effect and the resolve step.
                _animationTriggers = CharacterController.gameObject.AddComponent<FireControlAnimationTrigger>();
                _animationTriggers.onStartHalo += TriggersOnStartHalo;
                _animationTriggers.onEndHalo += TriggersOnEndHalo;
                _animationTriggers.StartTrailAnimation += OnStartTrailAnimation;
                _animationTriggers.EndTrailAnimation += OnEndTrailAnimation;
                _fireControl = transform.parent.GetComponentInChildren<FireControlColliders>();
                _fireControl.LoadEffectContainer(ResourceManager, "Minigames/Common/Fire");
                // The unresolved list is a separate list built from the fires, so removing from it
                // leaves Effects unchanged; it must exist before FireChokeActivate takes from it.
                _unresolveEffects = new List<GameObject>(_fireControl.Effects.Values.ToArray());
                if (_fireControl.IfСhokeFire)
                {
                    FireChokeActivate();
                }
                _fireControl.OnClickElement += ResolveEffect;
                
                // Every finished tutorial tap shows the help again.
                TutorialWindow.TapFinished.Subscribe(_ =>
                {
                    ApplyHelp();
                }).AddTo(this);

                AudioManager.PlayLooped("S0020");

                observer.OnNext("[FireControlMinigameController::PrepareMinigame] Minigame prepared");
                observer.OnCompleted();
                return Disposable.Empty;
            });
        }

        private void OnStartTrailAnimation()
        {
            _fireFxTrail.PlayTrailAnimation(false);
        }

        private void OnEndTrailAnimation()
        {
            _fireFxTrail.PlayTrailAnimation(true);
        }

        private void TriggersOnEndHalo()
        {
            ShowHalo(false);
        }

        /// <summary>
        /// Halo start plays a sound and shows the trail. Halo end hides it, and it also resolves
        /// the current fire once PlayAnimation has hooked OnStartFireProcess.
        /// </summary>
        private void TriggersOnStartHalo()
        {
            AudioManager.PlaySound("S0065");
            ShowHalo(true);
        }

        private void ShowHalo(bool show)
        {
            _fireFxTrail.Show(show);
        }

        /// <summary>
        /// Sends Exit to every fire before the instances are cleared, then drops the halo
        /// subscriptions.
        /// </summary>
        public override void ClearResources()
        {
            foreach (GameObject effect in _fireControl.Effects.Values)
            {
                SetFireTrigger(effect, "Exit");
            }
            _fireControl.ClearInstanceEffects();
            _animationTriggers.onStartHalo -= TriggersOnStartHalo;
            _animationTriggers.onEndHalo -= TriggersOnEndHalo;
            base.ClearResources();
        }

        /// <summary>
        /// In choke mode, returns the tapped collider's own fire if it is still unresolved,
        /// otherwise null. Outside choke mode, picks any unresolved fire at random, whatever the
        /// collider.
        /// </summary>
        private GameObject GetUnresolveEffect(ColliderProxy collider)
        {
            GameObject unresolveEffect = null;

            if (_fireControl.IfСhokeFire)
            {
                GameObject effect = _fireControl.Effects[collider];
                unresolveEffect = _unresolveEffects.Where(unresolve => unresolve.Equals(effect)).FirstOrDefault();
            }
            else
            {
                unresolveEffect = _unresolveEffects.RandomElement();
            }
            return unresolveEffect;
        }

        /// <summary>
        /// Takes one random fire out of the unresolved list and activates the rest. The timer then
        /// calls ChokeFireUpdate every FireControlRebornTime seconds, first after one period, until
        /// it is disposed on victory or through AddTo when this component is destroyed.
        /// </summary>
        private void FireChokeActivate()
        {
            GameObject eff = _unresolveEffects.RandomElement();
            _unresolveEffects.Remove(eff);
            foreach (GameObject e in _unresolveEffects)
            {
                e.SetActive(true);
            }

            _rebornTimer = Observable.Timer(System.TimeSpan.FromSeconds(GlobalConfig.FireControlRebornTime), 
                    System.TimeSpan.FromSeconds(GlobalConfig.FireControlRebornTime))
                .Subscribe(_ =>
                {
                    СhokeFireUpdate();
                })
                .AddTo(this);
        }

        /// <summary>
        /// Called from Update when the queue is not empty. It makes the head the current collider,
        /// starts the character animation and hooks OnStartFireProcess to the next halo end.
        /// </summary>
        private void PlayAnimation()
        {
            ResetHelp();
            _currentResolvingTrigger = _resultFireEffectQueue[0];
            _resultFireEffectQueue.Remove(_currentResolvingTrigger);
            CharacterController.ChatacterPlayAnimationEvent(0);
            // The handler unsubscribes itself, so it runs for one halo end only.
            _animationTriggers.onEndHalo += OnStartFireProcess;
        }

        /// <summary>
        /// Tap handler. It ignores fires that are already out and counts choke taps. It queues the
        /// collider once its taps reach zero, or at once outside choke mode.
        /// </summary>
        private void ResolveEffect(ColliderProxy collider)
        {
            ResetHelp();
            if (GetUnresolveEffect(collider) == null)
            {
                return;
            }
            if (_fireControl.IfСhokeFire)
            {
                ChokeFire(collider);
                if (_currentTriggerHp != 0)
                {
                    return;
                }
            }
            // Remove followed by Add moves an already queued collider to the end instead of adding
            // it twice; the collider being resolved is not queued again.
            if (_currentResolvingTrigger != collider)
            {
                _resultFireEffectQueue.Remove(collider);
                _resultFireEffectQueue.Add(collider);
            }
        }

        /// <summary>
        /// Counts down taps on one collider. With ChokeFireHpBase 4, the first tap sets 3, the
        /// second gives 2 and starts the small fire effect, the third gives 1, and the fourth gives
        /// 0, which lets ResolveEffect queue it. A fifth tap gives -1; the next one resets to 4 and
        /// decrements to 3, starting over.
        /// </summary>
        private void ChokeFire(ColliderProxy collider)
        {
            if (_selectedTrigger == null || _selectedTrigger != collider)
            {
                _selectedTrigger = collider;
                _currentTriggerHp = GlobalConfig.ChokeFireHpBase - 1;
            }
            else
            {
                if (_currentTriggerHp < 0)
                {
                    _currentTriggerHp = GlobalConfig.ChokeFireHpBase;
                }
                _currentTriggerHp--;

                if (_currentTriggerHp == 2)
                {
                    ActivateSmallFireEffect(collider);
                }
            }
        }

        /// <summary>
        /// Sends Reset to every other fire and clears a pending Reset on the tapped one, so only
        /// Decrease stays queued for it.
        /// </summary>
        private void ActivateSmallFireEffect(ColliderProxy collider)
        {
            foreach (var item in _fireControl.Effects.Keys)
            {
                if (item != collider)
                {
                    SetFireTrigger(_fireControl.Effects[item].gameObject, "Reset");
                }
            }
            ResetFireTrigger(collider.gameObject, "Reset");
            SetFireTrigger(collider.gameObject, "Decrease");
        }

        /// <summary>
        /// If no unresolved fire matches the current collider at halo end, the collider is simply
        /// cleared so Update can move on to the queue.
        /// </summary>
        private void OnStartFireProcess()
        {
            _animationTriggers.onEndHalo -= OnStartFireProcess;
            GameObject unresolveEffect = GetUnresolveEffect(_currentResolvingTrigger);
            if (unresolveEffect == null)
            {
                _currentResolvingTrigger = null;
                return;
            }
            OnCharacterAnimationEnd(unresolveEffect);
        }

        private void OnCharacterAnimationEnd(GameObject unresolveEffect)
        {
            // Outside choke mode the resolved fire stays active; in choke mode it is deactivated
            // and sent Exit.
            ResolveCurrentEffect(!_fireControl.IfСhokeFire, unresolveEffect);

            // Victory once the last fire is resolved. The relight timer stops so no fire returns,
            // the fires get End, and the looped sound stops. The finish then waits for the boss
            // informer's animation if an informer exists.
            if (_unresolveEffects.Count == 0)
            {
                if (_rebornTimer != null)
                {
                    _rebornTimer.Dispose();
                }
                if (_minigameObjectAnimator != null)
                {
                    _minigameObjectAnimator.SetTrigger("FireControl");
                    foreach (GameObject effect in _fireControl.Effects.Values)
                    {
                        SetFireTrigger(effect, "End");
                    }
                }

                AudioManager.StopLooped("S0020");
                StopHelp();
                CharacterController.ChatacterPlayAnimationFinish();
                if (_bossInformer != null)
                {
                    // Subscribed before PlayFinishAnimation is called, so a finish signal raised
                    // by that call is not missed.
                    _bossInformer.AnimationFinishedObservable.Subscribe(_ =>
                    {
                        OnFinishReady();
                    });
                    _bossInformer.PlayFinishAnimation();
                }
                else
                {
                    OnFinishReady();
                }
            }
        }
        
        /// <summary>
        /// Relights the first inactive fire and counts it as unresolved again. It does nothing
        /// while this object is inactive or when every fire is burning.
        /// </summary>
        private void СhokeFireUpdate()
        {
            if (!gameObject.activeSelf)
            {
                return;
            }

            GameObject eff = _fireControl.Effects.Values.Where(effect => !effect.activeSelf).FirstOrDefault();
            if (eff == null)
            {
                return;
            }

            eff.SetActive(true);
            AudioManager.PlaySound("S0064");
            _unresolveEffects.Add(eff);
        }

        /// <summary>
        /// Shows a flash and sets the fire's active state and sound from show. It then removes the
        /// fire from the unresolved list and frees the slot for the next queued tap.
        /// </summary>
        public void ResolveCurrentEffect(bool show, GameObject effect)
        {
            CreateFireFlash(effect);
            effect.SetActive(show);
            AudioManager.PlaySound(show ? "S0064" : "S0066");
            if (!show)
            {
                SetFireTrigger(effect, "Exit");
            }
            _unresolveEffects.Remove(effect);
            _currentResolvingTrigger = null;
        }

        /// <summary>
        /// The flash takes the fire's parent and local position, so it appears on the fire, and it
        /// is destroyed after one second.
        /// </summary>
        private void CreateFireFlash(GameObject eff)
        {
            GameObject flashEffect = Instantiate(_fireFlashPrefab);
            flashEffect.name = _fireFlashPrefab.name + "FX";
            flashEffect.transform.SetParent(eff.transform.parent);
            flashEffect.transform.localScale = Vector3.one;
            flashEffect.transform.localPosition = eff.transform.localPosition;
            Destroy(flashEffect, 1f);
        }

        /// <summary>
        /// Expects an Animator on the object or one of its children, also on a fire that is out (inactive).
        /// </summary>
        private void SetFireTrigger(GameObject trigger, string triggerName)
        {
            Animator animator = trigger.GetComponentInChildren<Animator>(true);
            animator.SetTrigger(triggerName);
        }

        /// <summary>
        /// Clears a pending trigger, also on a fire that is out (inactive).
        /// </summary>
        private void ResetFireTrigger(GameObject trigger, string triggerName)
        {
            Animator animator = trigger.GetComponentInChildren<Animator>(true);
            animator.ResetTrigger(triggerName);
        }
    }
}
