/*
 * Drives a slider that shows how many collection items are gathered out of the total, plus
 * milestone icons keyed by integer ID. Icons register through the initializer. Init sets the bar
 * and switches on every reached milestone at once; UpdateProgressBar moves the bar and fades in
 * only the icon for the new state.
 */
using System.Collections.Generic;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CollectionManagement;
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Collection
{
    public class CollectionWindowProgressBar : AbstractControllerManager
    {
        [ManagerDependency(typeof(CollectionWindow))]
        public IControllerManager CollectionWindow
        {
            set { BindTo(this, value); }
        }

        private Slider _progressBar;
        private Slider ProgressBar { get { return this.GetInChildren(ref _progressBar); } }

        private readonly Dictionary<int, CollectionWindowProgressBarItem> _progressBarItems = new Dictionary<int, CollectionWindowProgressBarItem>();

        /// <summary>
        /// Call this after the icons have registered. Every ID from 1 to the state returned by
        /// GetCatState must be in the dictionary, or the indexer throws. A state of 0 activates
        /// nothing.
        /// </summary>
        public void Init(int collectedItemsAmount, int totalItemsAmount)
        {
            ProgressBar.wholeNumbers = true;
            ProgressBar.maxValue = totalItemsAmount;
            ProgressBar.value = collectedItemsAmount;
            var collectedAnimationItemsAmount = CollectionManager.GetCatState(collectedItemsAmount);
            for (var i = 1; i <= collectedAnimationItemsAmount; i++)
                _progressBarItems[i].SetActiveImmediate();
        }

        /// <summary>
        /// Unlike Init, only the one icon matching the new state fades in. A state with no
        /// registered icon just moves the slider.
        /// </summary>
        public void UpdateProgressBar(int collectedItemsAmount)
        {
            ProgressBar.value = collectedItemsAmount;
            var progressBarItemID = CollectionManager.GetCatState(collectedItemsAmount);
            if (_progressBarItems.ContainsKey(progressBarItemID))
                _progressBarItems[progressBarItemID].SetActive();
        }

        [Initializer]
        void ProgressBarItemInitializer(CollectionWindowProgressBarItem item)
        {
            // Keyed by the serialized ID, so a second item with the same ID replaces the first.
            _progressBarItems[item.ID] = item;
        }
    }
}
