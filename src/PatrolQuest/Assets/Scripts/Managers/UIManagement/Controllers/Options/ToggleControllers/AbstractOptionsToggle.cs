/*
 * Base for Options window toggles: the manager dependency binds each toggle to OptionsWindow as
 * TController, so a subclass must pass itself as TController or the cast gives null.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.SceneManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ButtonControllers;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Options.ToggleControllers
{
    public class AbstractOptionsToggle<TController> : ToggleClickController
        where TController : ToggleClickController
    {
        [ManagerDependency(typeof(OptionsWindow))]
        public IControllerManager OptionsWindow { set { BindTo(this as TController, value); } }
    }
}
