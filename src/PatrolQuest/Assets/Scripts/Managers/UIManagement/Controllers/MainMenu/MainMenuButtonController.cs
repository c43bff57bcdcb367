/*
 * Generic base for main-menu buttons bound to a parent MainMenuUIController. The setter casts this
 * to TController, which gives null unless the subclass passes its own type.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.SceneManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ButtonControllers;
using UnityDI;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.MainMenu
{
  public abstract class MainMenuButtonController<TController> : AbstractBackButtonClickController where TController : ButtonClickController
  {
    [ParentDependency(typeof(MainMenuUIController))]
    public IControllerManager MainMenuUIController
    {
      set
      {
        BindTo<TController>(this as TController, value);
      }
    }
  }
}
