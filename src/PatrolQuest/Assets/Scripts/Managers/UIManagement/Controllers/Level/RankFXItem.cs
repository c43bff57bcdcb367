/*
 * Marks one rank-effect child under RankFXController. Its setter binds it to that parent, and the
 * parent's initializer parses the digits in the GameObject name to get the rank key.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.SceneManagement;
using System;
using UnityDI;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Level
{
  public class RankFXItem : BindableComponent, IController
  {
    [ParentDependency(typeof(RankFXController))]
    public IControllerManager RankFXController
    {
      set
      {
        BindTo<RankFXItem>(this, value);
      }
    }

    public void RegisterHandler<TController>(Action<TController> handler, TController controller) where TController : IController
    {
    }
  }
}
