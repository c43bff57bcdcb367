/*
 * A main-menu button with no behavior beyond its generic base, bound under its own type.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.MainMenu
{
  public class MainMenuOptionsButtonController : MainMenuButtonController<MainMenuOptionsButtonController>
  {
  }
}
