/*
 * Moves a minigame character with a teleport effect: the mesh hides mid-effect, the character
 * moves, and it shows again, optionally shaking while idle. InitTeleportFx must run first, since
 * it spawns the effect, finds the mesh and wraps the character in the temporary parent that every
 * teleport moves. Both effect events feed one subject, and each stage of the chain waits for its
 * next value, so stages advance on the effect's mid-clip and end-of-clip signals in turn.
 * Observers are told when the character is hidden and when a teleport sequence finishes.
 */
using System;
using DG.Tweening;
using DRARITEC.PatrolQuest.Assets.Scripts.AnimationUtility;
using UniRx;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Teleport
{
    public class CharacterTeleportController : MinigameCharacterController
    {
        /// <summary>
        /// vidrato, duratin, streinght and randomes feed DOShakePosition as vibrato, duration,
        /// strength and randomness.
        /// </summary>
        [SerializeField] private int vidrato;
        [SerializeField] float duratin = 1;
        [SerializeField] float streinght = 0.05f;
        [SerializeField] float randomes = 10;
        private TeleportFx _teleportFx;
        /// <summary>
        /// Receives a value on every hide and end event of the effect; each First() on it completes
        /// on whichever of the two comes next.
        /// </summary>
        private Subject<Unit> _animationEventSubject = new Subject<Unit>();
        private Vector3 _teleportPosition;
        private Subject<Unit> _animationFinishedSubject = new Subject<Unit>();
        private SkinnedMeshRenderer meshRenderer;
        private Subject<Unit> _hideCharacterSubject = new Subject<Unit>();
        private Transform _tempTransform;
        private Tweener _vibrationTweener;

		public IObservable<Unit> AnimationFinishedObservable
		{
			get
			{
				return _animationFinishedSubject;
			}
		}

        public IObservable<Unit> HideCharacterSubject
        {
			get 
			{
                return _hideCharacterSubject;
            }
        }
        
        public void InitTeleportFx(GameObject prefab)
        {
            var localScale = prefab.transform.localScale;
            var pos = prefab.transform.localPosition;

            var tf = (GameObject) Instantiate(prefab, transform);
            tf.transform.localPosition = pos;
            // The effect copy keeps the prefab's local position and scale but faces 120 degrees
            // around Y relative to the character.
            tf.transform.localEulerAngles = new Vector3(0, 120, 0);
            tf.transform.localScale = localScale;
            _teleportFx = tf.transform.GetComponentInChildren<TeleportFx>();
            _teleportFx.OnEndTeleportAnimation += () => _animationEventSubject.OnNext(Unit.Default);
            _teleportFx.OnHideObject += () => _animationEventSubject.OnNext(Unit.Default);
            //hide child shadow
            var shadow = transform.FindChild("Blob_shadow");
            if (shadow != null)
            {
                shadow.gameObject.SetActive(false);
            }

            meshRenderer = transform.GetComponentInChildren<SkinnedMeshRenderer>();
            CreateTemporalTransform();
        }

        /// <summary>
        /// Create temporal transform and assign it as a parent to Character
        /// Y posotion of the temporal transform has an offsest of 0.8, this is used to keep the ammo slider above the character even when it is shown or hidden
        /// </summary>
        private void CreateTemporalTransform()
        {
            var tempObj = new GameObject("TempTransform");
            // The temporary parent takes the character's place under its old parent, raised by
            // 0.8; SetParent keeps the character's world position, so the character ends 0.8 below
            // its new parent's origin.
            tempObj.transform.SetParent(transform.parent);
            tempObj.transform.localScale = Vector3.one;
            tempObj.transform.localEulerAngles = Vector3.zero;
            tempObj.transform.localPosition = transform.localPosition;
            tempObj.transform.localPosition += new Vector3(0f, 0.8f, 0f);

            transform.SetParent(tempObj.transform);
            _tempTransform = tempObj.transform;
        }
        /// <summary>
        /// Shake character until changed positions
        /// </summary>
        public void CreateShake()
        {
            // Each shake restarts itself on completion, looping until the tweener is killed; only
            // the latest tweener is kept in _vibrationTweener.
            _vibrationTweener =  transform.DOShakePosition(duratin, streinght,vidrato,randomes,false,false).OnComplete(() => CreateShake());
        }

        public void CharacterTeleport(Vector3 teleportPosition, bool vibrationOnEnable = true)
        {
            _teleportPosition = teleportPosition;
            PlayTeleportObjectAnimation(vibrationOnEnable);
        }

        public void PlayFinishTeleportStart(Vector3 teleportPosition)
        {
            if (_vibrationTweener != null)
            {
                // Kill(false) stops the shake without jumping it to its end position.
                _vibrationTweener.Kill(false);
            }

            // Plays the effect in place and hides the mesh at mid-clip; after the end event it
            // moves the temporary parent to the target while the character stays hidden, ready for
            // PlayFinishTeleportEnd.
            Teleport(transform.parent.position)
                .ContinueWith(_ => EnableObject(false, false))
                .Subscribe(_ => transform.parent.position = teleportPosition);
        }

        public void PlayFinishTeleportEnd()
        {
            _teleportFx.TeleportFXAnimator.SetTrigger("activate");
            // This handler stays attached to the effect, so it also runs on later hide events.
            _teleportFx.OnHideObject += () =>
            {
                meshRenderer.enabled = true;
                ChatacterPlayAnimationFinish();
                _animationFinishedSubject.OnNext(Unit.Default);
            };
        }


        private void PlayTeleportObjectAnimation(bool vibrationOnEnable)
        {
            // Stages: trigger the effect in place and wait for hide; hide the mesh and wait for
            // end; move to the target, trigger again and wait for hide; show the mesh, reset the
            // shake and wait for end; then report finished.
            Teleport(transform.parent.position)
                .ContinueWith(_ => EnableObject(false,false))
                .ContinueWith(_ => Teleport(_teleportPosition))
                .ContinueWith(_ => EnableObject(true, vibrationOnEnable))
                .ContinueWith(_ =>
                {
                    _animationFinishedSubject.OnNext(Unit.Default);
                    return Observable.Empty<Unit>();
                }).Subscribe();
        }

        private IObservable<Unit> Teleport(Vector3 fromPosition)
        {
            // DoOnSubscribe does the move and trigger when the previous stage subscribes, so the
            // effect starts right after that stage ends, and First() waits for the effect's next
            // event.
            return _animationEventSubject
                .First()
                .DoOnSubscribe(() =>
                {
                    // The temporary parent moves, not the character, so the shake acting on the
                    // character's local position is undisturbed.
                    transform.parent.position = fromPosition;
                    _teleportFx.TeleportFXAnimator.SetTrigger("activate");
                });
        }

        private IObservable<Unit> EnableObject(bool isEnabling, bool vibrationOnEnable)
        {
            return _animationEventSubject.First().DoOnSubscribe(() =>
            {      
                if (!isEnabling)
                {
                    // Hiding is announced on HideCharacterSubject, while showing resets the shake
                    // instead.
                    _hideCharacterSubject.OnNext(Unit.Default);
                }
                else
                {
                    UpdateShake(vibrationOnEnable);
                }

                ChatacterPlayAnimationEvent(0);
                meshRenderer.enabled = isEnabling;


            });
        }


        private void UpdateShake(bool vibrationOnEnable)
		{
			// The running shake is always killed, and a new one starts only when vibrationOnEnable
			// is true, so false leaves the character still.
			_vibrationTweener.Kill(false);
			if (vibrationOnEnable)
			{
				CreateShake();
			}
		}
    }
}
