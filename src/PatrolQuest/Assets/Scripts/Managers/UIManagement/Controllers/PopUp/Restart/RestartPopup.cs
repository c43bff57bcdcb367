/*
 * Main-menu popup with a single OK action. Clicking the RestartButton completes PopupOkSubject and
 * closes the popup, so callers learn of the choice by waiting for completion rather than for a
 * value. While it is open the back and buy buttons are hidden, and a back click quits the
 * application.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.SceneManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.MainMenu;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Common;
using UniRx;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Restart
{
    [CanvasType(typeof(MainOverlayCanvas), true)]
    [WindowType(SceneTypes.MainMenu)]
    public class RestartPopup : AbstractPopUp
    {
        private PopUpBackground _popUpBackground;
        /// <summary>
        /// Only ever completed, never given a value; it is disposed together with the component.
        /// </summary>
        private Subject<Unit> _popupOkSubject = new Subject<Unit>();

        public Subject<Unit> PopupOkSubject
        {
            get { return _popupOkSubject; }
        }

        public override PopUpBackground PopUpBackground
        {
            set
            {
                _popUpBackground = value;
            }
        }

        public override MainMenuUIController MainMenuUIController
        {
            set
            {
                base.MainMenuUIController = value;
                value.SetButtonsVisibility(false, typeof(MainMenuBackButtonController));
                value.SetButtonsVisibility(false, typeof(MainMenuBuyButtonController));

                value.OnBackButtonClick.Subscribe(_ => 
                {
                    Application.Quit();
                });
            }
        }
        
        private void OnDestroy()
        {
            _popupOkSubject.Dispose();
        }

        [Handler]
        private void OkButtonClicked(RestartButton restartButton)
        {
            // Completion is raised before closing, so subscribers run while the popup still
            // exists.
            _popupOkSubject.OnCompleted();
            UIManager.CloseWindow<RestartPopup>(this);
        }
    }
}
