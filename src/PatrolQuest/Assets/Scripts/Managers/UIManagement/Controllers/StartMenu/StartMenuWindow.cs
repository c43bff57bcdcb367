/*
 * Start-menu window of the main-menu scene, shown on the main overlay canvas. Its four buttons
 * bind to it by name. A play click closes this window and then opens the map window.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Map;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;
using UnityDI;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.SceneManagement;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.StartMenu
{
	[WindowType(SceneTypes.MainMenu)]
	[CanvasType(typeof(MainOverlayCanvas), false, 0)]
    public class StartMenuWindow : AbstractWindow
    {
        [Dependency]
        public PersistentData PersistentData { private get; set; }

        [Dependency] 
        public MediaPlayerWrapper MediaPlayerWrapper { private get; set; }

        /// <summary>
        /// The start menu is closed before the map window is shown.
        /// </summary>
        [Handler]
        private void PlayButtonClickHandler(StartMenuPlayButtonController buttonController)
        {
            UIManager.CloseWindow<StartMenuWindow>();
            UIManager.ShowWindow<MapWindow>();
        }

        [Handler]
        private void SettingsButtonClickHandler(StartMenuSettingsButtonController buttonController)
        {
        }

        [Handler]
        private void RestartButtonClickHandler(StartMenuRestartButtonController buttonController)
        {
        }

        [Handler]
        private void ShopButtonClickHandler(StartMenuShopButtonController buttonController)
        {
        }
    }
}
