/*
 * A scene-object builder that extends the UnityDI SceneObjectBuilder with named per-type bindings.
 * Constructing it makes it the static builder used by ExtendedSceneObject. BuildUpSceneObject
 * fills each public instance [Dependency] property. A type registered with RegisterSceneObjectType
 * gets a new instance of the bound derived type, built around the scene object; any other type
 * falls back to the container's ordinary Resolve. Resolution errors are logged, and the property
 * is then set to null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DRARITEC.PatrolQuest.Assets.Scripts.UnityDI.CustomProviders;
using UnityDI.Providers;
using UnityEngine;

namespace UnityDI.SceneObjectBinding
{
	public class ExtendedSceneObjectBuilder : SceneObjectBuilder, ISceneObjectBuilder
	{
		/// <summary>
		/// Maps a base type to a map from binding name to the derived type to create.
		/// </summary>
		private Dictionary<Type, Dictionary<string, Type>> _typeBindings = new Dictionary<Type, Dictionary<string, Type>>();

		public ExtendedSceneObjectBuilder()
		{
			// Whichever builder was constructed last becomes the static builder.
			ExtendedSceneObject.Builder = this;
		}

		public void BuildUpSceneObject(ExtendedSceneObject sceneObject)
		{
			var sceneObjectType = sceneObject.GetType();

			IEnumerable<PropertyInfo> dependenciesProperty = sceneObjectType.GetProperties(BindingFlags.Instance | BindingFlags.Public)
				.Where(propertyInfo => Attribute.IsDefined(propertyInfo, typeof(DependencyAttribute)));

			foreach (var dependency in dependenciesProperty)
			{
				var dependencyAttribute = dependency.GetCustomAttributes(typeof(DependencyAttribute), true).First() as DependencyAttribute;
				object dependencyInstance = null;
				try
				{
					var dependencyType = dependency.PropertyType;
					var dependencyName = dependencyAttribute.Name;
					if (_typeBindings.ContainsKey(dependencyType))
					{
						// Only the type is checked beforehand. An unregistered name throws
						// KeyNotFoundException, which is caught below and logged.
						dependencyInstance = Resolve(sceneObject, dependencyType, dependencyName);
					}
					else
					{
						dependencyInstance = Resolve(dependencyType, dependencyName);
					}
				}
				catch (ContainerException exception)
				{
					Debug.LogError(exception.Message + " for " + sceneObjectType.FullName + "." + dependency.Name);
				}
				catch (Exception exception)
				{
					Debug.LogError(exception.Message + " while resolving " + sceneObjectType.FullName + "." + dependency.Name + " " + exception.StackTrace);
				}
				// This runs on failure as well, so a property that cannot be resolved is
				// overwritten with null.
				dependency.SetValue(sceneObject, dependencyInstance, null);
			}
		}

		public object Resolve(ExtendedSceneObject sceneObject, Type propertyType, string name)
		{
			var type = _typeBindings[propertyType][name];
			// The bound type needs a public constructor that takes the scene object as its single
			// argument. Otherwise Activator throws, and BuildUpSceneObject logs the error.
			return Activator.CreateInstance(type, new object[] { sceneObject });
		}

		public void RegisterSceneObjectType<TBase, TDerived>(string name)
			where TBase : class
			where TDerived : TBase
		{
			var baseType = typeof(TBase);
			var derivedType = typeof(TDerived);

			if (!_typeBindings.ContainsKey(baseType))
			{
				_typeBindings[baseType] = new Dictionary<string, Type>();
			}
			// Registering the same base type and name again replaces the earlier derived type.
			_typeBindings[baseType][name] = derivedType;
		}

		public Container RegisterManager<TManager>(TManager managerPrefab, bool dontDestroyOnLoad = true) where TManager: Component
		{
			var provider = new ManagerProvider<TManager>(managerPrefab, dontDestroyOnLoad);
			// The manager provider is registered under a null name.
			return this.RegisterProvider<TManager>(provider, null);
		}
        /// <summary>
        /// The explicit interface member forwards to the container's generic Resolve.
        /// </summary>
        T ISceneObjectBuilder.Resolve<T>(string name)
        {
            T result;
            result = this.Resolve<T>(name);
            return result;
        }
    }
}
