/*
 * Runs a minigame where tapping a target makes the character fire slingshot bullets until the
 * target has taken three hits, then waits for the object animator to finish. PrepareMinigame finds
 * the ColliderProxy and MinigameLeverObjectAnimator, subscribes to taps, tutorial taps and the
 * character's OnShoot, and loads the bullet prefab, reporting ready once the load reports back. A
 * tap in StartProcess starts the character animation, and that animation's OnShoot spawns a bullet
 * that tweens to the end position. OnCompleteTweener then counts the hit and either reopens taps
 * after a delay or plays the final animation, whose OnFinish calls Finish.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Light;
using UniRx;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Lever
{

    [MinigameType(MinigameTypes.Lever)]

    public class LeverMinigameController : AbstractMinigameController<MinigameCharacterController>
    {




        /// <summary>
        /// Hits needed to finish: with 3, the first two hits shake the object and the third
        /// triggers the final animation.
        /// </summary>
        private const int Hp = 3;

        private const float DelayBulletTransition = 0.5f;


        [SerializeField]
        private Transform _bulletEndPosition;

        /// <summary>
        /// When true, StartProcess passes transition index 2 instead of 0 to the character
        /// animation.
        /// </summary>
        [SerializeField]
        private bool shootDegree;


        private ColliderProxy _colliderProxy;


        private GameObject _magicBallPrefab;
        private MinigameLeverObjectAnimator _objectAnimator;


        private AlyonkaSligshotController _slighotController;


        private int _currentHp;
        /// <summary>
        /// Blocks taps while a shot is in flight; set by StartProcess, cleared 0.5 s after a
        /// non-final hit, and left set after the final hit.
        /// </summary>
        private bool _isAnimation = false;
        /// <summary>
        /// Stays Vector3.zero until the first ApplyHelp, which caches the collider position here
        /// for the tutorial cursor.
        /// </summary>
        private Vector3 _targetPosition;


        /// <summary>
        /// Each read creates a new bullet: placed at local (0, 0, 0.5) under the slingshot's bullet
        /// position, then detached so it keeps that world position but no longer follows the
        /// character.
        /// </summary>
        private GameObject GetMagicBullet
        {
            get
            {
                var magicBullet = Instantiate(_magicBallPrefab);

                magicBullet.transform.SetParent(_slighotController.BulletPosition.transform);

                magicBullet.transform.localPosition = Vector3.zero;
                magicBullet.transform.localPosition = new Vector3(magicBullet.transform.localPosition.x, 0.0f, 0.5f);

                magicBullet.transform.SetParent(null);

                magicBullet.transform.SetAsFirstSibling();
                return magicBullet;
            }
        }


        /// <summary>
        /// Falls back to the collider proxy's transform when no end position is assigned in the
        /// inspector.
        /// </summary>
        private Transform GetBulletEndPosition
        {
            get
            {
                var bulletPosition = _bulletEndPosition;
                if (bulletPosition == null)
                {
                    bulletPosition = _colliderProxy.transform;
                }

                return bulletPosition;
            }
        }


        protected override IObservable<string> PrepareMinigame()
        {
            return Observable.Create<string>(observer =>
            {
                _currentHp = Hp;
                // Searching from the parent finds a ColliderProxy on the parent or any of its
                // descendants; on failure the observable returns without emitting, so preparation
                // never reports ready.
                _colliderProxy = transform.parent.GetComponentInChildren<ColliderProxy>();
                if (_colliderProxy == null)
                {
                    Debug.LogError("[LeverMinigameController::PrepareMinigame] Failed to get collider proxy.");
                    return Disposable.Empty;
                }

                _colliderProxy.OnMouseDownAction += StartProcess;

                _objectAnimator = MinigameObject.GetComponentInChildren<MinigameLeverObjectAnimator>();
                if (_objectAnimator == null)
                {
                    Debug.LogError("Object animator script not found!");
                    return Disposable.Empty;
                }

                // First() limits this to the first closing of the character selection window, so
                // the random transitions start once.
                UIManager.CloseCharacterSelectionWindow
                    .First()
                    .Subscribe(_ =>
                    {
                        OnCloseCharacterSelectionWindow();
                    })
                    .AddTo(this);

                _objectAnimator.InitLeverAnimator(MinigameObject);
                _objectAnimator.OnFinish += Finish;

                // Carries the result of the asynchronous prefab load to the observer created
                // below.
                var subject = new Subject<bool>();

                _slighotController = CharacterController.GetComponent<AlyonkaSligshotController>();

                LoadObject("Minigames/Common/SlingshotBullet", subject, prefab =>
                {
                    _magicBallPrefab = prefab;
                });
                TutorialWindow.TapFinished.Subscribe(_ =>
                {
                    ApplyHelp();
                })
                        .AddTo(this);
                // On every shot, the new bullet tweens to the end position in
                // DelayBulletTransition seconds, and its child particle system is handed to
                // OnCompleteTweener.
                _slighotController.OnShoot += () =>
                {
                    var magicBullet = GetMagicBullet;

                    var particle = magicBullet.GetComponentInChildren<ParticleSystem>();
                    magicBullet
                        .transform
                        .DOMove(GetBulletEndPosition.position, DelayBulletTransition)
                        .OnComplete(() =>
                        {
                            OnCompleteTweener(magicBullet, particle);
                        });

                };

                // Any value from the load, true or false, reports the minigame prepared and
                // completes; disposing the result unsubscribes from the subject.
                return subject
                    .Subscribe(_ =>
                    {
                        observer.OnNext("Minigame prepared");
                        observer.OnCompleted();

                    });
            });
        }

        private void OnCloseCharacterSelectionWindow()
        {
            var animators = MinigameObject.GetComponentsInChildren<RandomTransitionAnimator>();
            if (animators.Length > 0)
            {
                foreach (var anim in animators)
                {
                    anim.StartTransition();
                }
            }
        }

        /// <summary>
        /// A missing prefab logs an error, signals false and clears the minigame's resources
        /// instead of calling onLoad.
        /// </summary>
        private void LoadObject(string path, Subject<bool> subject, Action<GameObject> onLoad)
        {
            ResourceManager.LoadResourceAsync<GameObject>(path)
                .Subscribe(prefab =>
                {
                    if (prefab)
                    {
                        subject.OnNext(true);

                        onLoad(prefab);
                    }
                    else
                    {
                        Debug.LogError("Prefab not found. Game Failed");

                        subject.OnNext(false);

                        ClearResources();
                    }
                })
                .AddTo(this);
        }



        /// <summary>
        /// The swipe runs from 2 units along +x from the collider to the collider itself:
        /// jointPosition is 10 units right, so the normalized direction is (1, 0, 0); a collider at
        /// (3, 1, 0) gives gunPosition (5, 1, 0).
        /// </summary>
        protected override void ApplyHelp()
        {
            base.ApplyHelp();

            if (_targetPosition == Vector3.zero)
            {
                _targetPosition = _colliderProxy.transform.position;
            }

            var jointPosition = new Vector3(_colliderProxy.transform.position.x + 10f, _colliderProxy.transform.position.y, _colliderProxy.transform.position.z);

            var gunDirection = jointPosition - _colliderProxy.transform.position;
            var gunPosition = _colliderProxy.transform.position + gunDirection.normalized * 2f;

            List<Vector3> positions = new List<Vector3>
            {
                Camera.main.WorldToScreenPoint(gunPosition),
                Camera.main.WorldToScreenPoint(_colliderProxy.transform.position)
            };

            TutorialWindow.HandController.SetTargetCursor(Camera.main.WorldToScreenPoint(_targetPosition));
            TutorialWindow.StartSwipeTapTutortial(positions);
        }

        private void StartProcess()
        {
            if (_isAnimation)
                return;

            _isAnimation = true;

            AudioManager.PlaySound("S0015");

            // Any visible help hint is reset once the player taps.
            ResetHelp();

            int transitionIndex = 0;

            if (shootDegree)
            {
                transitionIndex = 2;
            }

            CharacterController.ChatacterPlayAnimationEvent(transitionIndex);

        }

        /// <summary>
        /// The particle is detached before the bullet is destroyed so it survives, then removed
        /// after 1 s; with _currentHp at 3, hits leave 2 and 1 (shake) and then 0, which stops
        /// help, plays the particle, triggers the "Lever" animation and unsubscribes taps.
        /// </summary>
        private void OnCompleteTweener(GameObject magicBullet, ParticleSystem particle)
        {
            AudioManager.PlaySound("S0016");
            particle.transform.SetParent(null);
            Destroy(particle.gameObject, 1f);

            Destroy(magicBullet);
            _currentHp--;
            if (_currentHp <= 0)
            {
                StopHelp();
                particle.Play();
                _objectAnimator.SetAnimationTrigger(MinigameTypes.Lever);
                _colliderProxy.OnMouseDownAction -= StartProcess;

                return;
            }

            // Re-enables tapping half a second after a non-final hit.
            Observable
                .Timer(TimeSpan.FromSeconds(0.5f))
                .Subscribe(ResetAnimationFlag)
                .AddTo(gameObject);

            _objectAnimator.SetAnimationTrigger("Shake");
        }

        /// <summary>
        /// Unsubscribes itself first so a repeated OnFinish cannot finish the minigame twice.
        /// </summary>
        private void Finish()
        {
            _objectAnimator.OnFinish -= Finish;
            CharacterController.ChatacterPlayAnimationFinish();

            OnFinishReady();
        }


        public override void ClearResources()
        {
            // Reactivates the minigame transform, which InitLeverAnimator hides for platform
            // minigames, before the base cleanup.
            MinigameObject.MinigameTransform.gameObject.SetActive(true);
            base.ClearResources();
        }

        private void ResetAnimationFlag(long tick)
        {
            _isAnimation = false;
        }
    }

}
