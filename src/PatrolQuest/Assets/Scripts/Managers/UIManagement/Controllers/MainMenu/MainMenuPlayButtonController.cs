/*
 * A main-menu play button whose look follows its alpha. Awake caches the Animator and CanvasGroup
 * before the base Awake. ToggleState sets the alpha and matches the animator state to it, and
 * IsActive reads the same 0.9 threshold.
 */
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.MainMenu
{
  public class MainMenuPlayButtonController : MainMenuButtonController<MainMenuPlayButtonController>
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
      base.Awake();
    }

    /// <summary>
    /// For example, 0.5 dims the button and sets IsActive false, while 1 sets it true; the Normal
    /// trigger fires in both cases.
    /// </summary>
    public void ToggleState(float transparency)
    {
      this._canvasGroup.alpha = transparency;
      this._animator.SetBool("IsActive", transparency > 0.9f);
      this._animator.SetTrigger("Normal");
    }
  }
}
