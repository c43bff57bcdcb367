/*
 * Acts as a hub that a window's child controllers register with. On construction, reflection turns
 * the concrete type's non-public instance methods marked Handler or Initializer into Actions keyed
 * by their parameter type. Registering a controller passes it the matching handler through its own
 * RegisterHandler, so the controller decides when to call it. The matching initializer runs at
 * once, and the controller is filed by runtime type for GetControllersOfType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DRARITEC.PatrolQuest.Assets.Scripts.Common;
using UnityDI;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement
{
	public abstract class AbstractControllerManager : BindableComponent, IControllerManager, IController
    {
        private Dictionary<Type, Delegate> _handlersDictionary;
        private Dictionary<Type, Delegate> _initializersDictionary;

        private Dictionary<Type, List<IBindableComponent>> _controllers = new Dictionary<Type, List<IBindableComponent>>();

        public AbstractControllerManager()
        {
	        if (_handlersDictionary == null)
	        {
		        _handlersDictionary = CreateDictionary<HandlerAttribute>();
	        }

	        if (_initializersDictionary == null)
	        {
		        _initializersDictionary = CreateDictionary<InitializerAttribute>();
	        }
        }

        [Dependency("UIAttacher")]
        public IAttacher Attacher { get; set; }

        public IControllerManager Parent { get; set; }

        /// <summary>
        /// Lookups use the compile-time TController but the list key is the runtime type. A
        /// controller passed as a base type therefore only gets methods that take that base type,
        /// yet is still listed under its own class.
        /// </summary>
        public void RegisterController<TController>(TController controller) where TController : IController, IBindableComponent
        {
            var handler = GetHandler<TController>();
            if (handler != null)
            {
	            controller.RegisterHandler(handler, controller);
			}

	        var initializer = GetInitializer<TController>();
	        // Runs before the controller is listed, so GetControllersOfType does not yet include
	        // it at this point.
	        initializer?.Invoke(controller);

            var controllerType = controller.GetType();
            if (!_controllers.ContainsKey(controllerType))
            {
                _controllers[controllerType] = new List<IBindableComponent>();
            }
            _controllers[controllerType].Add(controller);
        }

        /// <summary>
        /// Returns null rather than an empty list when nothing of that type has registered;
        /// otherwise returns the live list, which later registrations extend.
        /// </summary>
        public List<IBindableComponent> GetControllersOfType(Type controllerType)
        {
            if (!_controllers.ContainsKey(controllerType))
            {
                return null;
            }
            return _controllers[controllerType];
        }

        private Action<TController> GetHandler<TController>()
        {
            return GetAction<TController>(_handlersDictionary);
        }

        private Action<TController> GetInitializer<TController>()
        {
            return GetAction<TController>(_initializersDictionary);
        }

        private Action<TController> GetAction<TController>(Dictionary<Type, Delegate> dictionary)
        {
            Action<TController> action = null;
            var controllerType = typeof(TController);
            if (dictionary.ContainsKey(controllerType))
            {
                try
                {
                    action = (Action<TController>) dictionary[controllerType];
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                }
            }
            return action;
        }

        /// <summary>
        /// Each marked method must take exactly one parameter: Action&lt;&gt; has one type
        /// argument, so MakeGenericType throws for more, and First() throws for none. GetMethods
        /// skips private methods declared on base classes. When two methods share a parameter type,
        /// the one found later wins.
        /// </summary>
        private Dictionary<Type, Delegate> CreateDictionary<TAttribute>() where TAttribute : Attribute
        {
            var dictionary = new Dictionary<Type, Delegate>();

            var methods = GetType().GetMethods(BindingFlags.NonPublic | BindingFlags.Instance)
                .Where(methodInfo => Attribute.IsDefined(methodInfo, typeof(TAttribute)));

            foreach (var methodInfo in methods)
            {
                var genericTypes = methodInfo.GetParameters()
                    .Select(parameterInfo => parameterInfo.ParameterType).ToArray();

                var controllerType = genericTypes.First();
                var actionType = typeof(Action<>).MakeGenericType(genericTypes);

                var actionDelegate = Delegate.CreateDelegate(actionType, this, methodInfo);
                dictionary[controllerType] = actionDelegate;
            }

            return dictionary;
        }

        public virtual void OnComponentsInitialized()
        {
	        
        }

        public virtual void RegisterHandler<TController>(Action<TController> handler, TController controller) where TController : IController
        {
	        
        }

        protected class HandlerAttribute : Attribute
        {
        }

        protected class InitializerAttribute : Attribute
        {
        }
	}
}
