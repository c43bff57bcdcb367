/*
 * Declares an attachable registry of bindable controllers with a settable parent manager, lookup
 * of controllers by type, and an OnComponentsInitialized notification.
 */
using System;
using System.Collections.Generic;
using DRARITEC.PatrolQuest.Assets.Scripts.Common;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement
{
    public interface IControllerManager : IAttachable
    {
        /// <summary>
        /// Registered controllers must implement both IController and IBindableComponent.
        /// </summary>
        void RegisterController<TController>(TController controller) where TController : IController, IBindableComponent;
        List<IBindableComponent> GetControllersOfType(Type controllerType);
        void OnComponentsInitialized();
        IControllerManager Parent { get; set; }
    }
}
