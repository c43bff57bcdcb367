/*
 * Base final-scene behaviour: StartFinalScene activates the configured final object and
 * deactivates each object in _HideObjects. Subclasses override it, call this version first and
 * then hide their own scene objects.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement
{
    using FluffyUnderware.DevTools.Extensions;
    using UnityEngine;

    public class FinalSceneScenario : MonoBehaviour
    {
        // Fields
        [SerializeField]
        private GameObject _finalGameObject;
        [SerializeField]
        private GameObject[] _HideObjects;

        // Methods
        public virtual void StartFinalScene()
        {
            _finalGameObject.SetActive(true);

            if (_HideObjects.Length != 0)
            {
                _HideObjects.ForEach(x => x.SetActive(false));
            }
        }
    }
}
