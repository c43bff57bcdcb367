/*
 * Freezing finish effect that fires the "activate" trigger on the assigned puddle animator.
 */
using DG.Tweening;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Freezing
{
    public class PuddleFreezingMinigameInformer: FreezingMinigameInformer
    {
        [SerializeField] private Animator _puddleAnimator;

        public override void PlayFinishAnimation()
        {
            _puddleAnimator.SetTrigger("activate");
        }
    }
}
