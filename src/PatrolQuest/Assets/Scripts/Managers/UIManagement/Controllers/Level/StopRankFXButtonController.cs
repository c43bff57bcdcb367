/*
 * A button bound to its parent RankFXController. Its clicks reach the parent's
 * HandleStopFXButtonClick, which fades the rank effect out, and the parent keeps it hidden until
 * an effect starts.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.SceneManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ButtonControllers;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Level
{
  public class StopRankFXButtonController : ButtonClickController
  {
    [ParentDependency(typeof(RankFXController))]
    public IControllerManager MapWindow
    {
      set
      {
        BindTo<StopRankFXButtonController>(this, value);
      }
    }
  }
}
