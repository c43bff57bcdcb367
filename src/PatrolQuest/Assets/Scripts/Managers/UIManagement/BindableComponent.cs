/*
 * Base for UI components that bind to a controller manager. After initialization it finds its own
 * properties marked ParentDependency or ManagerDependency, resolves the manager type named in each
 * attribute, and assigns the result through the property's setter. Controllers call BindTo from
 * such a setter, which registers them with that manager. ParentDependency managers come from the
 * object hierarchy, ManagerDependency ones as an observable from UIManager.
 */
using System;
using System.Linq;
using System.Reflection;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.AudioManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement;
using UniRx;
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement
{
	public abstract class BindableComponent : ExtendedSceneObject, IBindableComponent
	{
		[Dependency] public AudioManager AudioManager { protected get; set; }

		[Dependency] public UIManager UIManager { protected get; set; }

		public GameObject GameObject => gameObject;

		protected override void OnInitialized()
		{
			// GetComponentInParent also searches this object itself. Observable.Return emits at
			// once, so these setters run during OnInitialized, and a missing parent yields null
			// and is skipped.
			InjectManagerDependants<ParentDependencyAttribute>(managerType =>
				Observable.Return((IControllerManager) GetComponentInParent(managerType)));
			// UIManager must already be set here, since its method is taken as the search
			// strategy.
			InjectManagerDependants<ManagerDependencyAttribute>(UIManager.GetObservableWindow);
		}

		public virtual void BindTo<TController>(TController controller, IControllerManager controllerManager)
			where TController : IController, IBindableComponent
		{
			controllerManager.RegisterController(controller);
		}

		private void InjectManagerDependants<TManagerDependencyAttribute>(
			Func<Type, IObservable<IControllerManager>> managerSearchStrategy)
			where TManagerDependencyAttribute : AbstractDependencyAttribute
		{
			var managerDependants = GetType().GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
				.Where(propertyInfo => Attribute.IsDefined(propertyInfo, typeof(TManagerDependencyAttribute), false));

			foreach (var managerDependant in managerDependants)
			{
				var dependencyAttribute =
					managerDependant.GetAttribute<TManagerDependencyAttribute>();

				var managerType = dependencyAttribute.ManagerType;
				managerSearchStrategy(managerType).Subscribe(controllerManager =>
				{
					// Only non-null managers are assigned, so a setter that calls BindTo never
					// receives null; every later emission assigns again.
					if (controllerManager != null)
					{
						managerDependant.SetValue(this, controllerManager, null);
					}
				});
			}
		}

		protected class ParentDependencyAttribute : AbstractDependencyAttribute
		{
			public ParentDependencyAttribute(Type managerType) : base(managerType)
			{
			}
		}

		protected class ManagerDependencyAttribute : AbstractDependencyAttribute
		{
			public ManagerDependencyAttribute(Type managerType) : base(managerType)
			{
			}
		}

		protected abstract class AbstractDependencyAttribute : Attribute
		{
			public AbstractDependencyAttribute(Type managerType)
			{
				ManagerType = managerType;
			}

			public Type ManagerType { get; private set; }
		}
	}
}
