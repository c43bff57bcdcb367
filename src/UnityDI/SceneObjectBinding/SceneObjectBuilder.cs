using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityDI.SceneObjectBinding
{
	public class SceneObjectBuilder : Container
	{
		private readonly Dictionary<(Type, string), Component> _sceneObjects = new Dictionary<(Type, string), Component>();

		public SceneObjectBuilder()
		{
			SceneObject.Builder = this;
			// Scene objects found in a scene are forgotten when it is left.
			SceneDependentCache.ClearCacheNow += _sceneObjects.Clear;
		}

		/// <summary>
		/// The TDerived component of the scene's GameObject with this name, looked up on the first
		/// request and kept until SceneDependentCache.Clear().
		/// </summary>
		public Container RegisterSceneObject<TBase, TDerived>(string name)
			where TBase : class
			where TDerived : Component, TBase
		{
			var key = (typeof(TDerived), name);
			return Register(typeof(TBase), name, () =>
			{
				Component sceneObject;
				if (!_sceneObjects.TryGetValue(key, out sceneObject) || sceneObject == null)
				{
					var gameObject = GameObject.Find(name);
					sceneObject = gameObject != null ? gameObject.GetComponent<TDerived>() : null;
					// A window's children wake while its clone is still named "<name>(Clone)".
					if (sceneObject == null)
					{
						sceneObject = UnityEngine.Object.FindObjectOfType<TDerived>();
					}
					if (sceneObject == null)
					{
						throw new ContainerException("Scene object " + name + " of type " + typeof(TDerived).FullName + " is not in the loaded scene");
					}
					_sceneObjects[key] = sceneObject;
				}
				return sceneObject;
			});
		}
	}
}
