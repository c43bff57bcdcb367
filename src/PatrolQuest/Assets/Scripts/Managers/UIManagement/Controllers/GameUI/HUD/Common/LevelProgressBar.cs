/*
 * Runs a MultiProgressBar with three kinds of handle found by ID: the characters' position, the
 * target position and the item positions. The bar component and its handles are fetched on first
 * use and then cached. On initialization it shows the selected characters' icons, sets the target
 * icon from the task, and shows item handles only for collection tasks. When a chase controller is
 * set, Update places the target handle every frame from the chased object's normalized distance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using DRARITEC.PatrolQuest.Assets.Scripts.Common;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI.HUD.Chase;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI.HUD.Common
{
    public class LevelProgressBar : BindableComponent, IController
    {
        /// <summary>
        /// These IDs must match the handle IDs set up on the MultiProgressBar. The item ID is
        /// shared by several handles.
        /// </summary>
        private const string GirlsPositionHandleID = "GirlsPosition";
        private const string TargetPositionHandleID = "TargetPosition";
        private const string ItemPositionHandleID = "ItemPosition";

        private MultiProgressBar _multiProgressBar;

        private MultiProgressBar.Handle _girlsPositionHandle;
        private MultiProgressBar.Handle _targetPositionHandle;

        private List<MultiProgressBar.Handle> _itemPositionHandles;

        [BindableComponent.ManagerDependency(typeof(GameHUD))]
        public IControllerManager ControllerManager
        {
            set { BindTo(this, value); }
        }

        [Dependency]
        public CharacterManager CharacterManager { private get; set; }

        [Dependency]
        public TasksManager TasksManager { private get; set; }

        public float LevelProgress
        {
            // Example: 1.3 becomes 1 and -0.2 becomes 0.
            set { GirlsPositionHandle.Value = Mathf.Clamp01(value); }
        }

        public ChaseUIController ChaseController
        {
            private get;
            set;
        }

        private MultiProgressBar MultiProgressBar
        {
            get
            {
                if (_multiProgressBar == null) _multiProgressBar = GetComponent<MultiProgressBar>();
                return _multiProgressBar;
            }
        }

        private MultiProgressBar.Handle GirlsPositionHandle
        {
            get
            {
                if (_girlsPositionHandle == null) _girlsPositionHandle = MultiProgressBar.GetHandle(GirlsPositionHandleID);
                return _girlsPositionHandle;
            }
        }

        private MultiProgressBar.Handle TargetPositionHandle
        {
            get
            {
                if (_targetPositionHandle == null) _targetPositionHandle = MultiProgressBar.GetHandle(TargetPositionHandleID);
                return _targetPositionHandle;
            }
        }

        private List<MultiProgressBar.Handle> ItemPositionHandles
        {
            get
            {
                // The handle list is captured once, so handles added to the bar later are not
                // seen.
                if (_itemPositionHandles == null) _itemPositionHandles = MultiProgressBar.GetHandles(ItemPositionHandleID).ToList();
                return _itemPositionHandles;
            }
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();

            SetCharacterIcons(CharacterManager.GetLocationSelectedCharacters());

            SetTargetIcon();

            SetItemIconsVisibility();
        }

        private void Update()
        {
            // Only a chase task sets a controller, so in other tasks the target handle keeps its
            // position.
            if (ChaseController != null) UpdateTargetPosition();
        }

        public void RegisterHandler<TController>(Action<TController> handler, TController controller) where TController : IController
        {
        }

        public void SetItemPositions(List<float> positions)
        {
            // Pairs positions with handles up to the shorter count. For example, 3 positions and 2
            // handles leave the third position unused. Each handle tweens over 1 second to its
            // clamped value.
            for (int i = 0, n = Mathf.Min(positions.Count, ItemPositionHandles.Count); i < n; i++)
            {
                var handle = ItemPositionHandles[i];
                var position = positions[i];
                DOTween.To(() => handle.Value,
                           itemPosition => { handle.Value = itemPosition; },
                           Mathf.Clamp01(position), 1);
            }
        }

        public void SetItemIcons(List<Sprite> icons)
        {
            for (int i = 0, n = Mathf.Min(icons.Count, ItemPositionHandles.Count); i < n; i++)
            {
                // Picks the first child Image, including inactive ones, that has no sprite yet. A
                // repeat call on the same handle therefore fills the next empty Image. If there is
                // none, First throws InvalidOperationException.
                var itemHandleImage = ItemPositionHandles[i].HandleRect.GetComponentsInChildren<Image>(true)
                                                            .Where(image => image.sprite == null)
                                                            .First();
                itemHandleImage.sprite = icons[i];
            }
        }

        private void SetItemIconsVisibility()
        {
            var areVisible = TasksManager.SelectedTask.Type == TaskType.Collection;
            SetItemIconsVisibility(areVisible);
        }

        private void SetItemIconsVisibility(bool areVisible)
        {
            foreach (var itemHandle in ItemPositionHandles)
            {
                itemHandle.HandleRect.gameObject.SetActive(areVisible);
            }
        }

        private void SetTargetIcon()
        {
            var selectedTask = TasksManager.SelectedTask;

            var icon = selectedTask.TargetIcon;
            // A task's own TargetIcon takes priority. Otherwise the icon is chosen by task type,
            // and types not listed leave it unset.
            if (icon != null)
            {
                SetTargetIcon(icon);
                return;
            }

            switch (selectedTask.Type)
            {
                case TaskType.BossBattle:
                case TaskType.Collection:
                    SetTargetIcon(selectedTask.TaskIcon);
                    break;
                case TaskType.Chase:
                    SetTargetIcon(selectedTask.ChaseObject.ArrowImage);
                    break;
                case TaskType.Place:
                    SetTargetIcon(selectedTask.FinalImage);
                    break;
            }
        }

        private void UpdateTargetPosition()
        {
            SetTargetPosition(ChaseController.GetNormalizedCharacterPosition());
        }

        private void SetTargetPosition(float normalizedPosition)
        {
            // Interpolates from the characters' handle to the end of the bar. Example: the
            // characters at 0.4 with normalized 0.5 give 0.4*0.5+0.5 = 0.7. Normalized 0 sits on
            // the characters and 1 sits at the end.
            TargetPositionHandle.Value = GirlsPositionHandle.Value * (1 - normalizedPosition) + normalizedPosition;
        }

        private void SetTargetIcon(Sprite targetIcon)
        {
            if (targetIcon == null)
            {
                Debug.Log(Color.red, "[LevelProgressBar::SetTargetIcon] targetIcon reference is missing");
                return;
            }

            // Uses the same empty-Image search as SetItemIcons, with the same
            // InvalidOperationException when no empty Image is left.
            var targetImageComponent = TargetPositionHandle.HandleRect.GetComponentsInChildren<Image>(true)
                                                           .Where(image => image.sprite == null)
                                                           .First();

            targetImageComponent.sprite = targetIcon;
        }

        private void SetCharacterIcons(List<CharacterManagement.CharacterTypes> characterIDs)
        {
            // Builds a map from icon name to that icon in each vertical layout group, and hides
            // every icon along the way.
            var verticalLayoutGroups = GirlsPositionHandle.HandleRect.GetComponentsInChildren<VerticalLayoutGroup>(true);
            var characterVariantIconsMap = new Dictionary<string, List<GameObject>>();
            for (int layoutGroupIndex = 0, layoutGroupCount = verticalLayoutGroups.Length;
                 layoutGroupIndex < layoutGroupCount;
                 layoutGroupIndex++)
            {
                var verticalLayoutGroup = verticalLayoutGroups[layoutGroupIndex];
                for (int characterVariantIndex = 0, characterVariantsCount = verticalLayoutGroup.transform.childCount;
                     characterVariantIndex < characterVariantsCount;
                     characterVariantIndex++)
                {
                    var iconGameObject = verticalLayoutGroup.transform.GetChild(characterVariantIndex).gameObject;

                    // Map keys come only from the first group. Every later group must use child
                    // names that appear there, or the lookup below throws KeyNotFoundException.
                    if (layoutGroupIndex == 0)
                        characterVariantIconsMap[iconGameObject.name] = new List<GameObject>();

                    iconGameObject.SetActive(false);
                    characterVariantIconsMap[iconGameObject.name].Add(iconGameObject);
                }
            }

            for (int i = 0, n = characterIDs.Count; i < n; i++)
            {
                var characterID = characterIDs[i].ToString();
                // Icon names must equal the CharacterTypes names. Characters alternate between the
                // first and second layout group: for characters A, B, C, A comes from group 0, B
                // from group 1 and C from group 0.
                characterVariantIconsMap[characterID][i % 2].SetActive(true);
            }
        }

        private string GetFullCharacterID(CharacterTypes characterID)
        {
            var boostPostfix = TasksManager.SelectedTask.IsMagicTask ? "Fairy" : string.Empty;
            return characterID + boostPostfix;
        }
    }
}
