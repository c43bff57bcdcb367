/*
 * Icon for one character type, set in the inspector. Its Button is looked up on the parent each
 * time it is read, and ToggleVisibility shows or hides the icon together with that parent object.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement;
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI.CharacterSelection
{
    [RequireComponent(typeof(Image))]
    public class GameCharacterSelectionWindowIcon : MonoBehaviour
    {
        [SerializeField]
        private CharacterTypes _characterType;

        public CharacterTypes CharacterType
        {
            get { return _characterType; }
        }

        public Button Button { get { return transform.parent.GetComponent<Button>(); } }

        public void ToggleVisibility(bool isVisible)
        {
            gameObject.SetActive(isVisible);
            transform.parent.gameObject.SetActive(isVisible);
        }
    }
}
