/*
 * Declares a component that exposes its GameObject and binds to a controller within a controller
 * manager.
 */
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement
{
    public interface IBindableComponent
    {
        GameObject GameObject { get; }

        /// <summary>
        /// The controller passed in must be both an IController and an IBindableComponent.
        /// </summary>
        void BindTo<TController>(TController controller, IControllerManager controllerManager) where TController : 
            IController,
            IBindableComponent;
    }
}
