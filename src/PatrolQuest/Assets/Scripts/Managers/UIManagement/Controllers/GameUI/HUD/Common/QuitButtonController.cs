/*
 * Lets the Escape key act as a click on this object's Button. Each frame, Update checks whether
 * Escape went down in that frame. If it did and a Button component is present, it invokes the
 * button's onClick listeners. The ControllerManager setter receives a manager of type GameHUD and
 * passes it, along with this controller, to BindTo.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ButtonControllers;
using UniRx;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI.HUD.Common
{
  public class QuitButtonController : ButtonClickController
  {
    [ManagerDependency(typeof(GameHUD))]
    public IControllerManager ControllerManager
    {
      set
      {
        BindTo<QuitButtonController>(this, value);
      }
    }

    private void Update()
    {
      if (!Input.GetKeyDown(KeyCode.Escape))
        return;
      Button component = GetComponent<Button>();
      if (!(component != null))
        return;
      component.onClick.Invoke();
    }
  }
}
