/*
 * A bindable controller that, when the manager registered as "VictoryWindow" is injected, passes
 * itself and that manager to BindTo.
 */
using System;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.LocationManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ButtonControllers;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.VictoryWindow
{
    public class VictoryWindowObjectPosition : BindableComponent, IController
    {

        [Dependency("VictoryWindow")]
        public IControllerManager TasksSelectionWindow { set { this.BindTo(this, value); } }
        

        /// <summary>
        /// The handler is neither stored nor called; this only writes a debug log line.
        /// </summary>
        public void RegisterHandler<TController>(Action<TController> handler, TController controller)
            where TController : IController
        {
            Debug.Log("RegisterHandler VictoryWindowObjectPosition");
        }
    }
}
