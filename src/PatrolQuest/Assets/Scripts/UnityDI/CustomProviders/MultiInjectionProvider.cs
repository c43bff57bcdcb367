/*
 * Gives the DI container a list of new objects, one per registered type, each made by its
 * parameterless constructor and then injected with BuildUp.
 */
using System;
using System.Collections.Generic;

namespace DRARITEC.PatrolQuest.Assets.Scripts.UnityDI.CustomProviders
{
	public class MultiInjectionProvider<TBase> : global::UnityDI.Providers.IObjectProvider<IEnumerable<TBase>> where TBase : class
	{
		private readonly List<Type> _registeredTypes = new List<Type>();

		public IEnumerable<TBase> GetObject(global::UnityDI.Container container)
		{
			var result = new List<TBase>();
			foreach (var type in _registeredTypes)
			{
				// Each GetObject call makes new instances, and a type registered twice yields two
				// objects.
				var instance = Activator.CreateInstance(type);
				container.BuildUp(instance);

				result.Add(instance as TBase);
			}

			return result;
		}

		public void Dispose()
		{
			_registeredTypes.Clear();
		}

		public void RegisterType<TDerived>() where TDerived : TBase, new()
		{
			_registeredTypes.Add(typeof(TDerived));
		}
	}
}
