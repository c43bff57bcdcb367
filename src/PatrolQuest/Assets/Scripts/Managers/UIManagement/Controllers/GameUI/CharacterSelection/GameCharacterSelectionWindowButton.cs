/*
 * One slot of the character selection window. It tints its background by its group's base
 * character and keeps only the characters the window marks available. It shows a random one of
 * them in its icons container and exposes a single-click observable that reports that character.
 * Clicks on the slot and on the icon's parent button both count. After the pick, the window calls
 * HideIconsOrShowBackground to show the chosen slot's background or hide the other slots' icons.
 */
using System.Collections.Generic;
using System.Linq;
using DRARITEC.PatrolQuest.Assets.Scripts.Common;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI.CharacterSelection
{
    /// <remarks>SIBLINGS DEPENDENCY</remarks>
    [RequireComponent(typeof(Image))]
    [RequireComponent(typeof(Button))] // contains definition in Unity editor IDE!
    public class GameCharacterSelectionWindowButton : MonoBehaviour
    {
        [SerializeField]
        private GameCharacterSelectionWindowIconsContainer _characterIconsContainer;

        private Button _button;
        private Image _backgroundImage;

        /// <summary>
        /// This map has only four keys, so SetCharacterGroup needs group keys whose
        /// FairyToDefault() is one of them, or the lookup throws.
        /// </summary>
        private readonly Dictionary<CharacterTypes, Color> _backgroundColors = new Dictionary<CharacterTypes, Color>
        {
            { CharacterTypes.Alyonka, AdditionalColorConsts.HexToColor("#FF9145FF") },
            { CharacterTypes.Masha, AdditionalColorConsts.HexToColor("#72FF67FF") },
            { CharacterTypes.Sneshka, AdditionalColorConsts.HexToColor("#67CCFFFF") },
            { CharacterTypes.Varya, AdditionalColorConsts.HexToColor("#FF4385FF") },
        };

        private Button Button { get { return this.Get(ref _button); } }
        private Image BackgroundImage { get { return this.Get(ref _backgroundImage); } }

        public GameObject IconsContainer
        {
            get { return _characterIconsContainer.gameObject; }
        }

        private IObservable<Unit> ButtonClicksAsObservable
        {
            get
            {
                // The icon's Button belongs to its parent and is found with GetComponent on every
                // access.
                return Button.OnClickAsObservable().Merge(_characterIconsContainer.CharacterIcon.Button.OnClickAsObservable());
            }
        }

        public bool Selectable { get; private set; }

        public CharacterTypes SelectableCharacterType
        {
            get { return _characterIconsContainer.CharacterIcon.CharacterType; }
        }

        /// <summary>
        /// If no type in the group is available, Selectable is false and the returned observable
        /// completes empty, so this slot adds nothing to the window's merged stream. Otherwise the
        /// returned observable ignores clicks while the window is not interactable, emits once on
        /// the first accepted click, and completes.
        /// </summary>
        public IObservable<CharacterTypes> SetCharacterGroup(GameCharacterSelectionWindow selectionWindow, IGrouping<CharacterTypes, CharacterTypes> characterGroup)
        {
            BackgroundImage.color = _backgroundColors[characterGroup.Key.FairyToDefault()];
            var availableCharacters = characterGroup.Where(
                    characterType => selectionWindow.IsAvailableForSelection(characterType));
            Selectable = availableCharacters.Count() > 0;
            if(!Selectable)
                return Observable.Empty<CharacterTypes>();
            _characterIconsContainer.SetCharacterType(availableCharacters.RandomElement());
            // SelectableCharacterType is read at click time from the icon container's current
            // icon.
            return ButtonClicksAsObservable.Where(_ => selectionWindow.IsInteractable).First().Select(_ => SelectableCharacterType);
        }

        public void HideIconsOrShowBackground(bool showBackground)
        {
            if(showBackground)
                _characterIconsContainer.EnlargeableBackground.gameObject.SetActive(true);
            else
                _characterIconsContainer.gameObject.SetActive(false);
        }
    }
}
