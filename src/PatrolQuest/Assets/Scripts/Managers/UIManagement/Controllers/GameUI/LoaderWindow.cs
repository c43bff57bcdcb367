/*
 * Registers this window with the inherited UIManager as a LoaderWindow when Unity calls Start.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.SceneManagement;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI
{
  public class LoaderWindow : AbstractControllerManager
  {
    private void Start()
    {
      this.UIManager.RegisterWindow<LoaderWindow>(this);
    }
  }
}
