/*
 * Base for Options window buttons: the manager dependency binds each button to OptionsWindow as
 * TController. Each subclass must pass itself as TController, otherwise the as cast yields null.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.SceneManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ButtonControllers;
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Options.ButtonControllers
{
    public abstract class AbstractOptionsButton<TController> : ButtonClickController
        where TController : ButtonClickController
    {
        [ManagerDependency(typeof(OptionsWindow))]
        public IControllerManager OptionsWindow { set { BindTo(this as TController, value); } }
    }
}
