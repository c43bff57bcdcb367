/*
 * Start-menu play button. It binds itself to the controller manager injected under the
 * "StartMenuWindow" name, so that window handles its clicks.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ButtonControllers;
using UnityDI;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.StartMenu
{
    public class StartMenuPlayButtonController : ButtonClickController
    {
        [Dependency("StartMenuWindow")]
        public IControllerManager StartMenuWindow
        {
            set
            {
                BindTo(this, value);
            }
        }
    }
}
