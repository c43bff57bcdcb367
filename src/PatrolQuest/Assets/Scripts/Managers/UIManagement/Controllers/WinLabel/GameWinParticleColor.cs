/*
 * A bindable controller that, when the manager registered as "GameWinWindow" is injected, passes
 * itself and that manager to BindTo.
 */
using System;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.LocationManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ButtonControllers;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.WinLabel
{
    /// <summary>
    /// Контроллер окна эффектов
    /// </summary>
    public class GameWinParticleColor : BindableComponent, IController
    {
        [Dependency("GameWinWindow")]
        public IControllerManager TasksSelectionWindow { set { this.BindTo(this, value); } }
        

        /// <summary>
        /// The body is empty, so handlers passed here are discarded.
        /// </summary>
        public void RegisterHandler<TController>(Action<TController> handler, TController controller)
            where TController : IController
        {
        }
    }
}
