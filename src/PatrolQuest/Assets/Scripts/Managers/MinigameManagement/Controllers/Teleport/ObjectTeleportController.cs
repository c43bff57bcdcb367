/*
 * Teleports a clickable object, either its sprite or its first child when it has no
 * SpriteRenderer, using a spawned teleport effect, and can sway it while it waits. InitTeleportFx
 * sets up the effect, the sway and an optional mood child before any teleport. Both effect events
 * feed one subject, and each stage of a teleport chain starts its step on subscription and waits
 * for the next value, so hiding falls on the effect's midpoint and the finish on its end. Taps
 * arrive through the required ColliderProxy and are raised again as OnClick.
 */
using System;
using DG.Tweening;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Light;
using UniRx;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Teleport
{
    [RequireComponent(typeof(ColliderProxy))]
    public class ObjectTeleportController : MonoBehaviour
    {
        private const float Duratin = 1f;
        /// <summary>
        /// Sway amplitude in degrees around Z; each half swing lasts Duratin seconds.
        /// </summary>
        private const float AngleRotation = 5f;

        public event Action OnClick;
        
        private ColliderProxy _collider;
        private TeleportFx _teleportFx;
        private SpriteRenderer _teleportObjectSprite;
        private Vector3 _teleportPosition;
        private Subject<Unit> _animationEventSubject = new Subject<Unit>();
        private IObservable<Unit> _animationEventObservable => _animationEventSubject;
        private Subject<Unit> _animationFinishedSubject = new Subject<Unit>();
        private Sequence _vibrationTweener;
        private Vector3 _defaultRotation;
        private bool _isShake;
		private KittyTeleportController _animator;

		public IObservable<Unit> AnimationFinishedObservable
		{
			get
			{
				return _animationFinishedSubject;
			}
		}

        public void InitTeleportFx(GameObject prefab, bool shake)
        {
            _isShake = shake;

            var localScale = prefab.transform.localScale;
            var go = (GameObject)Instantiate(prefab, transform);
            go.transform.localPosition = new Vector3(0, 0, 0);
            go.transform.localEulerAngles = new Vector3(0, 0, 0);
            go.transform.localScale = localScale;
            _teleportFx = go.transform.GetComponentInChildren<TeleportFx>();
            _teleportFx.OnHideObject += () => _animationEventSubject.OnNext(Unit.Default);
            _teleportFx.OnEndTeleportAnimation += () => _animationEventSubject.OnNext(Unit.Default);

            _defaultRotation = transform.localEulerAngles;             
            // The object starts tilted +5 degrees, so the first sway leg turns it through 10
            // degrees to -5.
            transform.localEulerAngles = _defaultRotation + new Vector3(0, 0, AngleRotation);

			_animator = transform.GetComponentInChildren<KittyTeleportController>();
			if (_animator != null)
			{
				_animator.SetSad();
			}

                // CreateShake returns at once when shake was false at init, so such objects never
                // sway.
                CreateShake();
        }

        public void CreateShake()
        {
            if(!_isShake)
                return;
            var from = _defaultRotation + new Vector3(0, 0, -AngleRotation);
            var to = _defaultRotation + new Vector3(0, 0, AngleRotation);
            // Example with a default Z of 0: rotate to -5 over 1 s, then to +5 over 1 s, then
            // restart, giving a 2 s loop until the sequence is killed.
            _vibrationTweener= DOTween.Sequence().Append(transform.DORotate(from, Duratin)).Append(transform.DORotate(to, Duratin)).OnComplete(()=>CreateShake());
        }
        
        private void Awake()
        {
            _teleportObjectSprite = GetComponent<SpriteRenderer>();
            _collider = transform.GetComponent<ColliderProxy>();
            // RequireComponent guarantees the ColliderProxy, so the tap hook is wired as soon as
            // the object wakes.
            _collider.OnMouseDownAction += OnColliderClick;
        }

        private void OnColliderClick()
        {
            // The null check skips raising the event when no listener is attached.
            if (OnClick != null)
            {
                OnClick();
            }
        }

        /// <summary>
        /// isFinish chooses the mood shown when the object reappears: funny if true, hovering
        /// otherwise.
        /// </summary>
        public void TeleportObject(Vector3 newPosition, bool vibrationOnEnable = true, bool isFinish = false)
        {
			if (_vibrationTweener != null)
	        {
		        _vibrationTweener.Kill(false);
	        }
            _teleportPosition = newPosition;
            PlayTeleportObjectAnimation(vibrationOnEnable, isFinish);          
        }

        public void PlayFinishTeleportStart(Vector3 newPosition)
        {
            if (_vibrationTweener != null)
            {
                _vibrationTweener.Kill(false);
            }

            // Plays the effect in place and hides the object at mid-clip; after the end event it
            // moves to newPosition and stays hidden until PlayFinishTeleportEnd.
            Teleport(transform.position)
                .ContinueWith(_ => EnableObject(false, false, true))
                .Subscribe(_ => transform.position = newPosition);

        }

        public void PlayFinishTeleportEnd()
        {
            _teleportFx.TeleportFXAnimator.SetTrigger("activate");
            // On the effect's next hide event the object reappears with the funny mood and
            // finished is reported; the handler stays attached for later hide events too.
            _teleportFx.OnHideObject += () =>
            {
                UpdateAnimation(true);
                if (_teleportObjectSprite != null)
                {
                    _teleportObjectSprite.enabled = true;
                }
                else
                {
                    transform.GetChild(0).gameObject.SetActive(true);
                }
                _animationFinishedSubject.OnNext(Unit.Default);
            };
        }
        

        private void PlayTeleportObjectAnimation(bool vibrationOnEnable, bool isFinish)
        {
            // Same stage order as the character version: effect in place, hide, effect at the
            // target, show, then report finished after the last end event.
            Teleport(transform.position)
                .ContinueWith(_ => EnableObject(false, false, isFinish))
                .ContinueWith(_ => Teleport(_teleportPosition))
                .ContinueWith(_ => EnableObject(true, vibrationOnEnable, isFinish))
                .ContinueWith(_ =>
                {
                    _animationFinishedSubject.OnNext(Unit.Default);
                    return Observable.Empty<Unit>();
                }).Subscribe();
        }

        private IObservable<Unit> Teleport(Vector3 fromPosition)
        {
            return _animationEventSubject
                .First()
                .DoOnSubscribe(() =>
                {
                    transform.position = fromPosition;
                    _teleportFx.TeleportFXAnimator.SetTrigger("activate");
                });
        }

        private IObservable<Unit> EnableObject(bool isEnabling, bool vibrationOnEnable, bool isFinish)
        {
            return _animationEventSubject.First().DoOnSubscribe(() =>
            {
                // The mood is set before visibility; when hiding, SetDisable then turns every mood
                // object off, so no mood shows while the object is invisible.
                UpdateAnimation(isFinish);
                if (_teleportObjectSprite != null)
                {
                    _teleportObjectSprite.enabled = isEnabling;
                }
                else
                {
                    // Without a SpriteRenderer the first child stands in for the object, so such
                    // an object needs at least one child.
                    transform.GetChild(0).gameObject.SetActive(isEnabling);
                }

				if (isEnabling)
				{
					UpdateShake(vibrationOnEnable);
				}
				else
				{
					if (_animator != null)
					{
						_animator.SetDisable();
					}
				}
			});
        }

        private void UpdateAnimation(bool isFinish)
		{            
			if (_animator != null)
			{
                if (isFinish)
                {
                    _animator.SetFunny();
                }
                else
                {
                    _animator.SetHover();
                }
			}
        }

        private void UpdateShake(bool vibrationOnEnable)
        {
                // A new sway starts only when vibrationOnEnable and the init-time shake flag are
                // both true; the old sway was already killed when the teleport began.
                if (vibrationOnEnable)
                {
                    CreateShake();
                }
        }
    }
}
