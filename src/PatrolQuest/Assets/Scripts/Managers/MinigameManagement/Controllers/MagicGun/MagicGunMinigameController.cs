/*
 * Runs the magic gun minigame. Preparation loads two hit-effect prefabs and the gun prefab and
 * finds the target and informers under the minigame object. It reports ready once all three loads
 * have succeeded. The player presses on the character and releases over the scene. CompareVectors
 * turns the release point into a miss, a hit that costs one HP, or nothing. The character's shot
 * animation raises OnShoot, then StartShootEffect runs, then after 0.5 s CreateHitEffect, then
 * OnEndShoot. When HP is spent, OnFinalShoot waits for the informer before OnFinishReady. _isDrag
 * arms a shot, _isAnimationInProcess blocks input while one is in flight, and _onComplete stops
 * tutorial help.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRARITEC.Generic.Extensions;
using DRARITEC.PatrolQuest.Assets.Scripts.AnimationUtility;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Hit;
using UniRx;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.MagicGun
{
    [MinigameType(MinigameTypes.MagicGun)]
    public class MagicGunMinigameController : AbstractMinigameController<MashaGunAnimationController>
    {
        [SerializeField] private int HpCount = 3;
        [SerializeField] private Vector3 pivotVectorFix;
        [SerializeField] private Transform charaster;

        private bool _createEffect = true;

        private GameObject _magicGunEffectPrefab;
        private GameObject _magicGunEffectLosePrefab;

        private bool _isAnimationInProcess;
        private bool _isDrag;

        private MagicGunTargetObjectTrigger _target;
        private ParticleSystem _magicGunParticle;
        private MinigameMagicGunObjectAnimator _objectAnimator;

        private Vector3 _fakeshotPoint;
        private bool _isLoseShoot;
        private MagicGunInformer _informer;
        private MinigameHitObjectAnimator _hitInformer;
        private int _currentHp;
        private Vector3 _targetPosition;

        private bool _onComplete;

        /// <summary>
        /// A miss leaves the default RaycastHit, whose transform is null. Both callers check for
        /// that before using the point.
        /// </summary>
        private RaycastHit GetHitTransform(Vector2 position)
        {
            var ray = Camera.main.ScreenPointToRay(position);
            var hit = new RaycastHit();

            Physics.Raycast(ray, out hit);
            return hit;
        }

        protected override IObservable<string> PrepareMinigame()
        {
            return Observable.Create<string>(observer =>
            {
                // First() makes the random transitions start only on the first close of the
                // selection window.
                UIManager.CloseCharacterSelectionWindow.First()
                    .Subscribe(_ => OnCloseCharacterSelectionWindow())
                    .AddTo(this);

                _currentHp = HpCount;
                _target = MinigameObject.transform.GetComponentInChildren<MagicGunTargetObjectTrigger>();

                // The shot chain resumes only when the character animation raises OnShoot. Firing
                // the animation alone does nothing here.
                CharacterController.OnShoot += StartShootEffect;

                _informer = MinigameObject.transform.GetComponentInChildren<MagicGunInformer>();
                // Without an informer the field keeps its default of true, so hit effects stay
                // visible.
                if (_informer)
                {
                    _createEffect = _informer.IsCreateEffect;
                }

                _hitInformer = MinigameObject.transform.GetComponentInChildren<MinigameHitObjectAnimator>();

                _objectAnimator = transform.GetComponent<MinigameMagicGunObjectAnimator>();
                _objectAnimator.InitAnimator(MinigameObject.transform.GetComponent<Animator>());

                var loadSubject = new Subject<bool>();

                // Each successful load pushes one value into loadSubject. A missing prefab only
                // logs an error and pushes nothing.
                LoadObject("Minigames/Common/Electro_Hit", loadSubject, magicGunEffectPrefab => { _magicGunEffectPrefab = magicGunEffectPrefab; });
                LoadObject("Minigames/Common/Electro_Hit_lose", loadSubject, losePrefab => { _magicGunEffectLosePrefab = losePrefab; });
                LoadObject("Minigames/Common/MagicGun", loadSubject, gun => { InstanceGun(gun); });

                TutorialWindow.TapSwipeReleseObservable
                    .Subscribe(_ => ApplyHelp())
                    .AddTo(this);

                // Skip(2) drops the first two load notifications, so the third successful load
                // reports the minigame prepared. If any load fails, preparation never completes.
                return loadSubject.Skip(2).Subscribe(_ =>
                {
                    observer.OnNext("Minigame prepared");
                    observer.OnCompleted();
                });
            });
        }

        private void LoadObject(string path, Subject<bool> subject, Action<GameObject> onLoad)
        {
            ResourceManager.LoadResourceAsync<GameObject>(path).Subscribe(prefab =>
            {
                if (prefab)
                {
                    subject.OnNext(true);
                    onLoad?.Invoke(prefab);
                }
                else
                {
                    Debug.LogError("Prefab not found. Game Failed");
                }
            }).AddTo(this);
        }

        private void OnCloseCharacterSelectionWindow()
        {
            var randomTransition = MinigameObject.GetComponentsInChildren<RandomTransitionAnimator>();

            if (randomTransition.Length != 0)
            {
                foreach (var obj in randomTransition)
                {
                    obj.StartTransition();
                }
            }
        }

        /// <summary>
        /// The gun is parented to the character's right-hand item trigger with an identity local
        /// transform. Its first particle system is cached as the muzzle flash for StartShootEffect.
        /// </summary>
        private void InstanceGun(GameObject prefab)
        {
            var target = CharacterController.GetComponentInChildren<ItemTriggerRight>();
            var item = (GameObject) Instantiate(prefab, target.transform);

            item.transform.localPosition = Vector3.zero;
            item.transform.localScale = Vector3.one;
            item.transform.localEulerAngles = Vector3.zero;

            _magicGunParticle = item.transform.GetComponentInChildren<ParticleSystem>();
        }

        /// <summary>
        /// After the final shot, help is ignored entirely.
        /// </summary>
        protected override void ApplyHelp()
        {
            if (_onComplete)
            {
                return;
            }

            // A zero vector means not cached yet, so the target position is read once and reused
            // for the cursor.
            if (_targetPosition == Vector3.zero)
            {
                _targetPosition = _target.transform.position;
            }
            
            TutorialWindow.HandController.SetTargetCursor(Camera.main.WorldToScreenPoint(_targetPosition));

            base.ApplyHelp();
            var positions = new List<Vector3>()
            {
                Camera.main.WorldToScreenPoint(charaster.position),
                Camera.main.WorldToScreenPoint(_target.transform.position),
            };
            
            // The swipe hint ends halfway to the target on screen. For example, character at
            // (100,200) and target at (500,600) give direction (400,400), so the hint runs from
            // (100,200) to (300,400).
            var direction = positions[1] - positions[0];
            positions[1] = positions[0] + direction.normalized * (direction.magnitude * 0.5f);
            TutorialWindow.StartPressSwipeReleseTutortial(positions);
        }

        private void EditorInput()
        {
            if (Input.GetKeyUp(KeyCode.Mouse0))
            {
                _isDrag = true;
                SetEndPosition(Input.mousePosition);
            }
        }

        private void MobileInput()
        {
            if (Input.touchCount <= 0)
            {
                return;
            }

            // Only the first touch is read: a press on the character arms the shot and the release
            // fires it. Any release disarms it, so the next shot needs a new press on the character.
            var touchPhase = Input.GetTouch(0).phase;

            switch (touchPhase)
            {
                case TouchPhase.Began:
                    DetectPlayer(Input.GetTouch(0).position);
                    break;
                case TouchPhase.Ended:
                    SetEndPosition(Input.GetTouch(0).position);
                    _isDrag = false;
                    break;
            }
        }

        /// <summary>
        /// Only an armed press counts. Disarming before the raycast makes one release yield at most
        /// one shot attempt, and a release over empty space is simply dropped.
        /// </summary>
        private void SetEndPosition(Vector2 position)
        {
            if (!_isDrag)
            {
                return;
            }

            _isDrag = false;

            var hitTransform = GetHitTransform(position);

            if (hitTransform.transform != null)
            {
                CompareVectors(hitTransform.point);
            }
        }

        private void DetectPlayer(Vector2 position)
        {
            var hitTransform = GetHitTransform(position);

            if (hitTransform.transform != null)
            {
                var player = hitTransform.transform;

                // Arms only when the hit transform is the character transform itself; a different
                // transform does not arm the shot.
                if (charaster.Equals(player))
                {
                    _isDrag = true;
                    if (_onComplete == false) ResetHelp();
                }
            }
        }

        public override void Update()
        {
            base.Update();

            // Input is ignored from the moment a shot is accepted until CreateHitEffect clears the
            // flag.
            if (_isAnimationInProcess)
            {
                return;
            }

            MobileInput();
        }

        private void CompareVectors(Vector3 endDragPoint)
        {
            _fakeshotPoint = endDragPoint;
            var characterPosition = charaster.transform.position;

            var playerTargetPosition = endDragPoint - characterPosition;

            // pivotVectorFix shifts the aim point away from the target's pivot, so angles are
            // measured against that adjusted point.
            var targetVector = _target.transform.position + pivotVectorFix - characterPosition;

            var angle = Vector3.Angle(playerTargetPosition, targetVector);

            // Worked cases: at 70° nothing happens and input stays open. At 45° the shot plays as
            // a miss with HP unchanged. At 20° it is a hit, and HP drops, e.g. 3 to 2.
            if (angle > 60)
            {
                return;
            }

            _isAnimationInProcess = true;
            _isLoseShoot = angle > 30;

            // With HP already at zero, no shot animation starts.
            if (_currentHp <= 0)
            {
                return;
            }

            if (!_isLoseShoot)
            {
                _currentHp--;
            }

            CharacterController.ChatacterPlayAnimationEvent(0);
            if (_onComplete == false) ResetHelp();
        }

        /// <summary>
        /// Runs from the character's OnShoot event, after CompareVectors has set _isLoseShoot and
        /// _currentHp.
        /// </summary>
        private void StartShootEffect()
        {
            AudioManager.PlaySound("S0031");

            if (_isLoseShoot)
            {
                AudioManager.PlaySound("SD0045");
            }

            _magicGunParticle.Play();

            var hitEffectPrefab = _isLoseShoot ? _magicGunEffectLosePrefab : _magicGunEffectPrefab;

            // Any shot that leaves HP above zero uses the lose prefab, misses and ordinary hits
            // alike. Only the hit that brings HP to 0 uses Electro_Hit.
            if (_currentHp != 0)
            {
                hitEffectPrefab = _magicGunEffectLosePrefab;
            }

            // The 0.5 s delay lets the flash play before impact. _isLoseShoot is read again when
            // the timer fires, which is why input stays blocked until then.
            Observable.Timer(TimeSpan.FromSeconds(0.5f)).Subscribe(_ =>
            {
                CreateHitEffect(_isLoseShoot, hitEffectPrefab);
            }).AddTo(gameObject);
        }

        private void CreateHitEffect(bool isFakeShoot, GameObject hitEffectPrefab)
        {
            // The informer's finish animation is played on every hit, not only the last. The start
            // and end hooks follow only when HP is zero.
            if (!_isLoseShoot && _informer != null)
            {
                _informer.PlayFinishAnimation();

                if (_currentHp == 0)
                {
                    _informer.PlayFinishStart();
                    _informer.PlayFinishEnd();
                }
            }

            AudioManager.PlaySound("S0030");

            // Input reopens here, before the impact effect and any finish sequence have played
            // out.
            _isAnimationInProcess = false;
            var hitEffect = Instantiate(hitEffectPrefab);
            
            // Only hits honour the informer's setting to hide the effect; misses always show it.
            if (!isFakeShoot && !_createEffect)
            {
                hitEffect.gameObject.SetActive(false);
            }
            
            hitEffect.transform.position = _fakeshotPoint;
            var endShoot = new Action(() => OnEndShoot(hitEffect));
            var lightShoot = new Action(() =>
            {
                hitEffect.transform.position = _fakeshotPoint;
            });

            // For a miss the chosen action only re-applies the release point. Hits go on to
            // OnEndShoot.
            var action = isFakeShoot ? lightShoot : endShoot;

            action.Invoke();

            hitEffect.transform.localScale = Vector3.one;
            // The effect object is destroyed after 2 s whichever branch ran.
            Destroy(hitEffect.gameObject, 2f);
        }

        private void OnEndShoot(GameObject hitEffect)
        {
            if (_currentHp <= 0)
            {
                OnFinalShoot(hitEffect);
            }
            else
            {
                OnUsualShoot(hitEffect);
            }
        }

        private void OnUsualShoot(GameObject hitEffect)
        {
            _objectAnimator.SetShake();

            if (_hitInformer != null)
            {
                // The hit informer receives the HP left after this hit, e.g. 2 after the first of
                // three hits.
                _hitInformer.PlayAnimation(_currentHp);
            }
        }

        private void OnFinalShoot(GameObject hitEffect)
        {
            CharacterController.ChatacterPlayAnimationFinish();
            // Zeroing the local position under the target and then unparenting leaves the effect
            // at the target's world position.
            hitEffect.transform.SetParent(_target.transform);
            hitEffect.transform.localPosition = Vector3.zero;
            hitEffect.transform.SetParent(null);
            StopHelp();

            // Setting _onComplete stops later ApplyHelp and ResetHelp calls.
            _onComplete = true;

            AudioManager.PlaySound("S0031");
            _objectAnimator.SetAnimationTrigger(MinigameType);

            if (_informer == null)
            {
                OnFinishReady();
            }
            else
            {
                _informer.PlayFinishAnimation();

                // OnFinishReady waits for the informer's finished signal. With the Karabas
                // informer that is 10% into its finish clip.
                _informer.AnimationFinishedObservable.Subscribe(_ => OnFinishReady());
            }
        }

        public override void ClearResources()
        {
            // The object gets its Exit trigger before the base cleanup runs.
            _objectAnimator.SetExit();
            
            base.ClearResources();
        }
    }
}
