/*
 * Shows the main-menu collection button with one icon chosen from the cat state. Awake runs the
 * base first, then reads CollectionManager, so that dependency must already be injected. It
 * activates only the icon whose index equals the state; a state outside the list hides every icon.
 */
using System.Collections.Generic;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.MainMenu
{
  public class MainMenuCollectionButtonController : MainMenuButtonController<MainMenuCollectionButtonController>
  {
    [SerializeField]
    private List<Image> _icons;

    [Dependency]
    public Managers.CollectionManagement.CollectionManager CollectionManager { private get; set; }

    public override void Awake()
    {
      base.Awake();
      int catState = this.CollectionManager.GetCatState();
      int index = 0;
      for (int count = this._icons.Count; index < count; ++index)
        this._icons[index].gameObject.SetActive(index == catState);
    }
  }
}
