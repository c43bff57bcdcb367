/*
 * Plays the teleport effect when `ShowEffect` fires its "activate" trigger. The private `ShowIce`,
 * invocable by name as a Unity animation event, emits `AnimationEventObservable`, which
 * `IcePieceDragElement` uses to fade in its sprites.
 */
using DG.Tweening;
using UniRx;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.IcePiece
{
    public class IceTeleportFx : MonoBehaviour
    {
        private Animator _animator;

        private Subject<Unit> _animationEventSubject = new Subject<Unit>();

        public IObservable<Unit> AnimationEventObservable => _animationEventSubject;

        private void Awake()
        {
            _animator = GetComponent<Animator>();
        }

        public void ShowEffect()
        {
            _animator.SetTrigger("activate");
        }

        private void ShowIce()
        {
            _animationEventSubject.OnNext(Unit.Default);
        }
    }
}
