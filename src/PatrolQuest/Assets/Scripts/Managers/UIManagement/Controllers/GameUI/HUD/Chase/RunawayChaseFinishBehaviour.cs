/*
 * Finish behaviour that takes player input away, tweens the character to the far x over 1.5
 * seconds, and reports the win when the tween completes, with no distance check.
 */
using DG.Tweening;
using UniRx;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI.HUD.Chase
{
    public class RunawayChaseFinishBehaviour : AbstractChaseFinishBehaviour
    {
        public override bool IsDisablingPlayerInput
        {
            get { return true; }
        }

        public override void StartWinSequence()
        {
            _chaseObject.Character.DOMoveX(_far.x, 1.5f).OnComplete(() =>
            {
                _winConditionSubject.OnNext(Unit.Default);
                _winConditionSubject.OnCompleted();
            });
		}
    }
}
