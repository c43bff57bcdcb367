/*
 * Switches a character among three mood objects, sad, funny and hovering, so that exactly one is
 * active, or none after SetDisable. It starts sad in Awake. ObjectTeleportController picks hover
 * or funny when a teleported object reappears and disables all three when it hides. Every method
 * sets all three objects.
 */
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Teleport
{
    public class KittyTeleportController : MonoBehaviour
    {
        [SerializeField]
        private GameObject _sad = null;
        [SerializeField]
        private GameObject _funny = null;
        [SerializeField]
        private GameObject _hovering = null;

        private void Awake()
        {
            SetSad();
        }

        public void SetDisable()
        {
            _sad.gameObject.SetActive(false);
            _funny.gameObject.SetActive(false);
            _hovering.gameObject.SetActive(false);
        }

        public void SetSad()
        {
            _sad.gameObject.SetActive(true);
            _funny.gameObject.SetActive(false);
            _hovering.gameObject.SetActive(false);
        }

        public void SetFunny()
        {
            _sad.gameObject.SetActive(false);
            _funny.gameObject.SetActive(true);
            _hovering.gameObject.SetActive(false);
        }

        public void SetHover()
        {
            _sad.gameObject.SetActive(false);
            _funny.gameObject.SetActive(false);
            _hovering.gameObject.SetActive(true);
        }
    }
}
