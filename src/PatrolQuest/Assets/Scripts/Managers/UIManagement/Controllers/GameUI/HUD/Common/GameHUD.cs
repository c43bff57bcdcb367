/*
 * HUD on the overlay canvas. It shows the target-direction indicator, forwards progress data to
 * the level progress bar, and handles the quit and move buttons. The indicator is shown only when
 * the task is not a chase and the game speed is 0, and it is hidden whenever movement stops. The
 * progress setters do nothing until LevelProgressBarInintializer has stored the bar.
 */
using System;
using System.Collections.Generic;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.GameManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.SceneManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ButtonControllers;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI.HUD.Chase;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;
using UniRx;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI.HUD.Common
{
    [WindowType(SceneTypes.Game)]
    [CanvasType(typeof(MainOverlayCanvas))]
    public class GameHUD : AbstractControllerManager
    {
        [SerializeField]
        private GameObject _directionObject;
        [SerializeField]
        private Image _directionSprite;

        private LevelProgressBar _levelProgressBar;

        [Dependency]
        public GameManager GameManager { private get; set; }

        [Dependency]
        public TasksManager TaskManager { private get; set; }

        [Dependency]
        public StatisticManager StatisticManager { private get; set; }

        [Dependency]
        public PersistentData PersistentData { private get; set; }

        public override void OnComponentsInitialized()
        {
            _directionSprite.sprite = TaskManager.SelectedTask.TargetIcon;
            // Reports this screen to the statistics manager under the name "Game".
            StatisticManager.SendScreen("Game");

            // Initial state: shown for every task type except Chase.
            ToggleDirectionImage(TaskManager.SelectedTask.Type != TaskType.Chase);

            GameManager.SpeedChangedObservable
                   .Do(speed => ToggleDirectionImage(speed == 0 && TaskManager.SelectedTask.Type != TaskType.Chase))
                   .Subscribe()
                   .AddTo(this);

            GameManager.MovementStopedObservable
                   .Do(_ => ToggleDirectionImage(false))
                   .Subscribe()
                   .AddTo(this);

            base.OnComponentsInitialized();
        }

        /// <summary>
        /// For each type, sets the active state of every controller of that type that this manager
        /// knows. An empty type list changes nothing.
        /// </summary>
        public void ToggleComponentsVisibility(bool isEnabled, params Type[] componentTypes)
        {
            foreach (var componentType in componentTypes)
            {
                var controllers = GetControllersOfType(componentType);
                foreach (var controller in controllers)
                {
                    controller.GameObject.SetActive(isEnabled);
                }
            }
        }

        public void SetLevelProgress(float progress)
        {
            // The bar clamps the value to 0..1.
            if (_levelProgressBar != null) _levelProgressBar.LevelProgress = progress;
        }

        public void SetItemPositionsOnBar(List<float> positions)
        {
            if (_levelProgressBar != null) _levelProgressBar.SetItemPositions(positions);
        }

        public void SetItemIcons(List<Sprite> icons)
        {
            if (_levelProgressBar != null) _levelProgressBar.SetItemIcons(icons);
        }

        public void SetChaseController(ChaseUIController chaseController)
        {
            // Once this is set, the bar polls the chase controller every frame to place its target
            // handle.
            if (_levelProgressBar != null) _levelProgressBar.ChaseController = chaseController;
        }

        public void ToggleDirectionImage(bool isActive)
        {
            _directionObject.SetActive(isActive);
        }

        [Initializer]
        private void QuitButtonInitializer(QuitButtonController buttonController)
        {
            // Hides the quit button on the first start.
            if (PersistentData.IsFirstStart) buttonController.gameObject.SetActive(false);
        }

        [Handler]
        private void Quit(QuitButtonController buttonController)
        {
            GameManager.Quit();
        }

        [Handler]
        private void Move(MoveButtonController buttonController)
        {
			// Restarts the button's idle countdown before the game moves, so the beat animation
			// waits a full interval after each press.
			buttonController.UpdateButtonAnimation();
            GameManager.Move();
        }

        [Initializer]
        private void LevelProgressBarInintializer(LevelProgressBar progressBar)
        {
            _levelProgressBar = progressBar;
            // Starts the characters' handle at the left end of the bar.
            _levelProgressBar.LevelProgress = 0;
        }
    }
}
