/*
 * Final-scene variant that first runs the base setup. It then starts each mouse animator on a
 * state drawn at random from _mouseStates, at a random normalised time. Finally it hides the roped
 * mouse king, the ice cube and the vizir throne objects.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement
{
    using System.Collections.Generic;
    using DRARITEC.Generic.Extensions;
    using DRARITEC.PatrolQuest.Assets.Scripts.Common;
    using DRARITEC.Generic.Monads;
    using UnityEngine;

    public class FinalKanzler : FinalSceneScenario
    {
        // Fields
        [SerializeField]
        private GameObject _mouseKingRoped;
        [SerializeField]
        private GameObject _iceCube;
        [SerializeField]
        private GameObject _vizirTrone;
        [SerializeField]
        private Animator[] _mouseAnimators;
        [SerializeField]
        private List<string> _mouseStates = new List<string>();

        // Methods
        public override void StartFinalScene()
        {
            base.StartFinalScene();

            _mouseAnimators.ForEach(animator =>
            {
                var state = _mouseStates.RandomElement();
                // Layer -1 lets the animator look for the state on any layer, and a random
                // normalised start time between 0 and 1 keeps the mice out of step.
                animator.Play(state, -1, Random.Range(0f, 1f));
            });

            _mouseKingRoped.SetActive(false);
            _iceCube.SetActive(false);
            _vizirTrone.SetActive(false);
        }
    }
}
