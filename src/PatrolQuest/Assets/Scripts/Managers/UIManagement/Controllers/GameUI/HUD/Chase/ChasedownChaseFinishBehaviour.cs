/*
 * Finish behaviour that leaves player input on, so ChaseUIController keeps moving the character by
 * game speed. After StartWinSequence, it reports the win on the first frame the character is
 * within 10 units of the near point.
 */
using DG.Tweening;
using UniRx;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI.HUD.Chase
{
    public class ChasedownChaseFinishBehaviour : AbstractChaseFinishBehaviour
    {
        [SerializeField]
        private bool _isFinishingChase;

        public override bool IsDisablingPlayerInput
        {
            get { return false; }
        }

        public override void StartWinSequence()
        {
            _isFinishingChase = true;
        }

        private void Update()
        {
            if (!_isFinishingChase)
                return;

            var deltaPosition = _near - _chaseObject.Character.position;
            var sqrDist = Vector3.SqrMagnitude(deltaPosition);
            // Squared distance over 100 means more than 10 units away. For example, a gap of 12
            // gives 144, so the check keeps waiting.
            if (sqrDist > 100)
                return;

            _winConditionSubject.OnNext(Unit.Default);
            _winConditionSubject.OnCompleted();
        }
    }
}
