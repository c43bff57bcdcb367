/*
 * Declares a window manager for the Game scene. Its WindowType and CanvasType attributes place it
 * on MainOverlayCanvas. An Initializer method receives the MiniGameProgresBar child, and public
 * methods accept a show flag and a progress value.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.SceneManagement;
using FluffyUnderware.DevTools.Extensions;
using UniRx;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI
{
  [WindowType(SceneTypes.Game)]
  [CanvasType(typeof (MainOverlayCanvas), false, 0)]
  public class MinigameUIController : AbstractControllerManager
  {
    private MiniGameProgresBar _minigameProgresBar;

    [Initializer]
    private void InitMiniGameProgresBar(MiniGameProgresBar progressBar)
    {
    }

    public void ShowMinigameProgressBar(bool show)
    {
    }

    public void SetMinigameProgress(float progress)
    {
    }
  }
}
