/*
 * Finish behaviour like the plain chasedown: it keeps input on and wins within 10 units of the
 * near point. It also signals the extra icon, which makes ChaseUIController show the chase
 * object's victory image.
 */
using UniRx;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI.HUD.Chase
{
    class ChasedownIconChaseFinishBehaviour : AbstractChaseFinishBehaviour
    {
        bool _isFinishingChase;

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
            // Squared distance: 100 corresponds to 10 units.
            if (sqrDist > 100)
                return;

            _winConditionSubject.OnNext(Unit.Default);
            _winConditionSubject.OnCompleted();

            // Fires after the win signal, which is the order in which subscribers receive them.
            _enabledAdditionalIconSubject.OnNext(Unit.Default);
            _enabledAdditionalIconSubject.OnCompleted();
        }
    }
}
