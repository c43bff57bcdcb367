/*
 * Finds, among this object's child icons (inactive ones included), the one whose CharacterType
 * matches the requested type, keeps it in CharacterIcon and makes it visible; the background image
 * is exposed for the caller.
 */
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI.CharacterSelection
{
    public class GameCharacterSelectionWindowIconsContainer : MonoBehaviour
    {
        [SerializeField] private Image _background;

        public Image EnlargeableBackground { get { return _background; } }

        public GameCharacterSelectionWindowIcon CharacterIcon { get; private set; }

        public void SetCharacterType(CharacterManagement.CharacterTypes characterType)
        {
            var icons = GetComponentsInChildren<GameCharacterSelectionWindowIcon>(true);
            // First throws InvalidOperationException when no child icon has the type; with
            // duplicates the first in hierarchy order wins.
            CharacterIcon = icons.First(icon => { return icon.CharacterType == characterType; });
            CharacterIcon.ToggleVisibility(true);
        }
    }
}
