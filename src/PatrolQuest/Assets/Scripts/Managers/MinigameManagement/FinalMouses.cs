/*
 * Final-scene variant that runs the base setup, which activates the final object and hides the
 * listed objects, and then also hides the cat object.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement
{
    using FluffyUnderware.DevTools.Extensions;
    using UnityEngine;

    public class FinalMouses : FinalSceneScenario
    {
        // Fields
        [SerializeField]
        private GameObject _cat;

        // Methods
        public override void StartFinalScene()
        {
            base.StartFinalScene();

            _cat.SetActive(false);
        }
    }
}
