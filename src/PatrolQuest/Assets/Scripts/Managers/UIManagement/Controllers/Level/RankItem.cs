/*
 * Marks one rank child under RankItemsController. Its setter binds it to that parent, and the
 * parent's initializer parses the digits in the GameObject name to get the rank key.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.SceneManagement;
using System;
using UnityDI;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Level
{
  public class RankItem : BindableComponent, IController
  {
    [ParentDependency(typeof(RankItemsController))]
    public IControllerManager RankItemsController
    {
      set
      {
        BindTo<RankItem>(this, value);
      }
    }

    public void RegisterHandler<TController>(Action<TController> handler, TController controller) where TController : IController
    {
    }
  }
}
