/*
 * Button controller bound to the RestartPopup manager, whose [Handler] that takes a RestartButton
 * receives its clicks.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ButtonControllers;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Restart
{
    public class RestartButton : ButtonClickController
    {
        [ManagerDependency(typeof(RestartPopup))]
        public IControllerManager CharacterSelectionWindow
        {
            set { BindTo(this, value); }
        }
    }
}
