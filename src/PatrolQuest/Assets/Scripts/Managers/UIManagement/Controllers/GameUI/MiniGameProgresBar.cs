/*
 * Declares a progress-bar component bound to the MinigameUIController manager. The
 * ControllerManager setter, tagged with ManagerDependency, passes the injected manager and this
 * component to BindTo. Start caches the Animator on the same GameObject for later use.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.GameManagement;
using FluffyUnderware.DevTools.Extensions;
using System;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI
{
  public class MiniGameProgresBar : BindableComponent, IController
  {
    /// <summary>
    /// Holds a time value; nothing shown here reads or writes it.
    /// </summary>
    private float _lastAlarmTime;
    private Animator _animator;

    [ManagerDependency(typeof(MinigameUIController))]
    public IControllerManager ControllerManager
    {
      set
      {
        BindTo<MiniGameProgresBar>(this, value);
      }
    }

    private void Start()
    {
      _animator = GetComponent<Animator>();
    }

    public void SetProgress(float progress)
    {
    }

    public void RegisterHandler<TController>(Action<TController> handler, TController controller) where TController : IController
    {
    }
  }
}
