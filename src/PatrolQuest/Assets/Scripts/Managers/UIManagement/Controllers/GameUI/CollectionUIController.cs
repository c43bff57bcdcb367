/*
 * Shows the minor collection icons and a target character icon on the game overlay. SetIcons fills
 * image slots with sprites looked up by ID from the Inspector list, half transparent, and
 * remembers which slot holds each ID; ShowIcon later makes one fully opaque.
 * SetTargetCharacterIcon hides the target icon group, ShowTargetCharacterIcon builds a paused fade
 * sequence for it, and Show plays that sequence when the window is activated. So ShowIcon needs a
 * prior SetIcons with that ID, and Show plays a fade only after ShowTargetCharacterIcon has run.
 */
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using DRARITEC.PatrolQuest.Assets.Scripts.Common;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.SceneManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Configs.Settings;
using DRARITEC.PatrolQuest.Assets.Scripts.Utilities;

using DG.Tweening;
using System;
using DRARITEC.PatrolQuest.Assets.Draritec_Tools.UGUI_UnityExtensions.Scripts;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI
{
	[CanvasType(typeof(MainOverlayCanvas))]
	[WindowType(SceneTypes.Game)]
	public class CollectionUIController : AbstractControllerManager
	{
        #region Constants
        private const float IconsFadeDuration = 0.5f;
        private const float IconsFadeTimeout = 2.0f;
        #endregion

        #region Inspector fields
        [SerializeField] private GridLayoutGroup _imagesContainer;
        [SerializeField] private Image _targetCharacterIcon;
        [SerializeField] private ItemsWrapper _items;
        #endregion
        #region Private fields
        /// <summary>
        /// Maps icon ID to the slot image given it by SetIcons; entries are only added or
        /// overwritten, never removed.
        /// </summary>
        private Dictionary<string, Image> _images = new Dictionary<string, Image>();
        /// <summary>
        /// Paused sequence built by ShowTargetCharacterIcon and started by Show; null until then.
        /// </summary>
        private Sequence _sequence;
		#endregion

		#region Properties
		public Dictionary<string, Sprite> Icons
        {
            // Builds a new dictionary on each read; ToDictionary throws ArgumentException if two
            // items share an ID.
            get { return _items.ToDictionary(item => { return item.ID; }, item => { return item.Icon; }); }
        }
        #endregion
        #region Public methods
        public void SetIcons(List<string> iconIDs)
        {
            // true includes inactive slots, since slots are switched on only as they are filled.
            Image[] images = _imagesContainer.GetComponentsInChildren<Image>(true);
            var itemsDictionary = _items.ToDictionary(item => { return item.ID; });

            // Intersect keeps the requested order and drops duplicates, so with iconIDs [a, b, x]
            // and configured a and b, a and b are placed and x is logged.
            var intersectIDs = iconIDs.Intersect(itemsDictionary.Keys);
            var exceptIDs = iconIDs.Except(intersectIDs);

            foreach(var exceptID in exceptIDs)
            {
                Debug.LogErrorFormat("Icon with ID: {0} was not found", exceptID);
            }

            var targetItems = intersectIDs.Select(iconID => { return itemsDictionary[iconID]; }).ToArray();            
            // Only min(matched IDs, slots) are filled; extra IDs are silently skipped and extra
            // slots keep their previous state.
            for (int i = 0, maxItemsCount = Mathf.Min(targetItems.Length, images.Length); i < maxItemsCount; i++)
            {
                images[i].sprite = targetItems[i].Icon;
                images[i].SetAlpha(0.5f);
                images[i].gameObject.SetActive(true);
                _images[targetItems[i].ID] = images[i];
            }
        }
        public void ShowIcon(string iconID)
        {
            // Throws KeyNotFoundException for an ID that SetIcons never placed.
            _images[iconID].SetAlpha(1.0f);
        }
        public void Show()
        {
            gameObject.SetActive(true);
            // Show replays nothing unless ShowTargetCharacterIcon has built the sequence
            // beforehand.
            if(_sequence != null)
            {
                _sequence.Play();
            }
        }
        public void Hide()
        {
            gameObject.SetActive(false);
        }
        public void SetTargetCharacterIcon(Sprite icon)
        {
            _targetCharacterIcon.sprite = icon;
            // Hides the nearest CanvasGroup found from the icon upward, so the icon stays hidden
            // until ShowTargetCharacterIcon reactivates it.
            _targetCharacterIcon.GetComponentInParent<CanvasGroup>().gameObject.SetActive(false);
        }
        public void ShowTargetCharacterIcon(float fadeDuration = IconsFadeDuration, float fadeTimeout = IconsFadeTimeout)
        {
            // Both groups are read from the parents of the container and of the icon, so those
            // parents must carry a CanvasGroup.
            CanvasGroup imagesCanvasGroup = _imagesContainer.transform.parent.GetComponent<CanvasGroup>();
            CanvasGroup targetCharacterIconCanvasGroup = _targetCharacterIcon.transform.parent.GetComponent<CanvasGroup>();

            // The group's current alpha is kept as the fade-in target, then the group starts from
            // zero.
            var prevAlpha = targetCharacterIconCanvasGroup.alpha;
            targetCharacterIconCanvasGroup.alpha = 0.0f;
            targetCharacterIconCanvasGroup.gameObject.SetActive(true);
            
            _sequence = DOTween.Sequence();
            // The icon fades in after a one-second delay, the image grid's fade-out is joined to
            // run alongside it, and the icon's own fade-out is appended after both, each delayed
            // by fadeTimeout.
            _sequence = _sequence
                .Append(targetCharacterIconCanvasGroup.DOFade(prevAlpha, fadeDuration).SetDelay(1.0f))
                .Join(imagesCanvasGroup.DOFade(0.0f, fadeDuration).SetDelay(fadeTimeout))
                .Append(targetCharacterIconCanvasGroup.DOFade(0.0f, fadeDuration).SetDelay(fadeTimeout));
            // Paused so the fades wait for Show.
            _sequence.Pause();
        }
        #endregion

        #region Wrappers
        #region Items wrapper
        /// <summary>
        /// Serializable wrapper so the Inspector can edit the ID-to-sprite list.
        /// </summary>
        [Serializable]
        class ItemsWrapper: AbstractListWrapper<Item> { }
        #endregion
        #region Item
        [Serializable]
        class Item
        {
            #region Inspector fields
            [SerializeField, CollectionItem(CollectionItemType.Minor | CollectionItemType.Target)] private string _id;
            [SerializeField] private Sprite _icon;
            #endregion

            #region Properties
            public string ID { get { return _id; } }
            public Sprite Icon { get { return _icon; } }
            #endregion
        }
        #endregion
        #endregion
    }
}
