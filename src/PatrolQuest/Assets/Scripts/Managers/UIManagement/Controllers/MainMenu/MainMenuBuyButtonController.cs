/*
 * A main-menu buy button that always starts active. Awake caches the Animator and CanvasGroup,
 * makes the button opaque, sets the animator's IsActive flag and Normal trigger, then calls the
 * base Awake. IsActive reports whether alpha is above 0.9.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ButtonControllers;
using UniRx;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.MainMenu
{
  public class MainMenuBuyButtonController : MainMenuButtonController<MainMenuBuyButtonController>
  {
    private Animator _animator;
    private CanvasGroup _canvasGroup;

    public bool IsActive
    {
      get
      {
        return this._canvasGroup.alpha > 0.9f;
      }
    }

    public override void Awake()
    {
      this._animator = this.GetComponent<Animator>();
      this._canvasGroup = this.GetComponent<CanvasGroup>();
      this._canvasGroup.alpha = 1f;
      this._animator.SetBool("IsActive", true);
      this._animator.SetTrigger("Normal");
      base.Awake();
    }
  }
}
