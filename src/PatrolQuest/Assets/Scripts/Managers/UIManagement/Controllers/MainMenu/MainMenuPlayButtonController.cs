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
        return (double) this._canvasGroup.alpha > 0.899999976158142;
      }
    }

    public override void Awake()
    {
      this._animator = this.GetComponent<Animator>();
      this._canvasGroup = this.GetComponent<CanvasGroup>();
      base.Awake();
    }

    /// <summary>
    /// The animator counts the button as active only above 0.9 alpha, the same threshold as
    /// IsActive.
    /// </summary>
    public void ToggleState(float transparency)
    {
      this._canvasGroup.alpha = transparency;
      this._animator.SetBool("IsActive", (double) transparency > 0.899999976158142);
      this._animator.SetTrigger("Normal");
    }
  }
}
