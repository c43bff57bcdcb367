/*
 * Finish behaviour that takes player input away and tweens the character to the far x over 1.5
 * seconds with quartic ease-in. When the tween ends, it enables the discover object on the ground.
 * The win is reported once that object comes close enough to the near point.
 */
using DG.Tweening;
using UniRx;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI.HUD.Chase
{
    public class RunawayDiscoverChaseFinishBehaviour : AbstractChaseFinishBehaviour
    {
        private bool _isFinishingChase;

        public override bool IsDisablingPlayerInput
        {
            get { return true; }
        }

        public override void StartWinSequence()
        {
            // SetEase applies to this same tween, because OnComplete returns the tween.
            _chaseObject.Character.DOMoveX(_far.x, 1.5f).OnComplete(() =>
            {
                _isFinishingChase = true;
                _chaseObject.EnableDiscoverObject(_groundTransform);
            }).SetEase(Ease.InQuart);
        }

        private void Update()
        {
            if (!_isFinishingChase)
                return;

            var deltaPosition = _near - _chaseObject.DiscoverObject.position;
            var sqrDist = Vector3.SqrMagnitude(deltaPosition);
            // Compares a squared distance against the inherited threshold, so the threshold must
            // also be squared.
            if (sqrDist < DiscoverObjectWinDistanceSqrt)
            {
                _winConditionSubject.OnNext(Unit.Default);
                _winConditionSubject.OnCompleted();
            }
        }
    }
}
