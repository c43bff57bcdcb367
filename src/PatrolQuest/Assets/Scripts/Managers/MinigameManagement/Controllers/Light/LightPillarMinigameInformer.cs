/*
 * Finishes differently from its base class: it destroys the current entity at once, triggers the
 * pillar's "activate", and only shows the light ray, without playing it or waiting on it.
 */
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Light
{
    public class LightPillarMinigameInformer : LightMinigameInformer
    {
        [SerializeField] private Animator _pillarAnimator;

        public override void PlayFinishAnimation()
        {
            _currentEntityAnimator.SetTrigger("destroy");
            _pillarAnimator.SetTrigger("activate");
            _lightRay.gameObject.SetActive(true);
        }
    }
}
