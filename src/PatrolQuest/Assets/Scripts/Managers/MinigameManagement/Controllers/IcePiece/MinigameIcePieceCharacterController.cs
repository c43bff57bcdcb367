/*
 * The private `AnimationEvent`, invocable by name as a Unity animation event, emits
 * `AnimationEventObservable`. The ice piece controller answers with a sound and the teleport
 * effect.
 */
using System;
using UniRx;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.IcePiece
{
    public class MinigameIcePieceCharacterController : MinigameCharacterController
    {
        private Subject<Unit> _animationEventSubject = new Subject<Unit>();

        public IObservable<Unit> AnimationEventObservable => _animationEventSubject;

        private void AnimationEvent()
        {
            _animationEventSubject.OnNext(Unit.Default);
        }

    }
}
