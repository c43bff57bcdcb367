/*
 * Finish behaviour that first takes player input away and tweens the character out to the far x
 * over 1.5 seconds. It then hands input back, disables part of the chase object, and reports the
 * win once the player has driven the character within 10 units of the near point.
 */
using DG.Tweening;
using UniRx;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI.HUD.Chase
{
    class ChasedownSelectiveChaseFinishBehaviour : AbstractChaseFinishBehaviour
    {
        bool _isFinishingChase;

        public override bool IsDisablingPlayerInput
        {
            get { return true; }
        }

        public override void StartWinSequence()
        {
            // The distance check in Update only starts after this tween completes.
            _chaseObject.Character.DOMoveX(_far.x, 1.5f).OnComplete(() =>
            {
                _isFinishingChase = true;
                // ChaseUIController turns its Update back on when this value arrives.
                _playerInputChangedSubject.OnNext(true);
                _playerInputChangedSubject.OnCompleted();
                _chaseObject.DisableChaseObjectPart();
            });
        }

        private void Update()
        {
            if (!_isFinishingChase)
                return;

            var deltaPosition = _near - _chaseObject.Character.position;
            var sqrDist = Vector3.SqrMagnitude(deltaPosition);
            if (sqrDist > 100)
                return;

            _winConditionSubject.OnNext(Unit.Default);
            _winConditionSubject.OnCompleted();
        }
    }
}
