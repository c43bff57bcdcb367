/*
 * Holds a serialized set of effect objects and switches all of them on or off together through
 * Show.
 */
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Wind
{
    public class MinigameEffects : MonoBehaviour
    {
        [SerializeField] GameObject[] effects;

        public GameObject[] Effects => effects;

        public void Show(bool show)
        {
            foreach (GameObject particleSystem in Effects) {
                particleSystem.SetActive(show);
            }
        }
    }
}
