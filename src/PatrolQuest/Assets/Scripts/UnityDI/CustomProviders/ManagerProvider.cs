/*
 * Lazily creates one instance of a component prefab for the DI container, names it after the
 * prefab, optionally marks it DontDestroyOnLoad, and injects its dependencies with BuildUp. When
 * SceneDependentCache raises ClearCacheNow, a scene-bound provider forgets its instance, so the
 * next request creates a fresh one. Dispose notifies an IDependent instance, destroys its
 * GameObject at once and unsubscribes from the cache event.
 */
using UnityDI;
using UnityDI.Providers;
using System;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.UnityDI.CustomProviders
{
	public class ManagerProvider<T> : IObjectProvider<T> where T : Component
	{
		private T _controllerPrefab;
		private T _instance;
		private bool _dontDestroyOnLoad;

		public ManagerProvider(T controllerPrefab, bool dontDestroyOnLoad = true)
		{
			_controllerPrefab = controllerPrefab;
			_dontDestroyOnLoad = dontDestroyOnLoad;
			SceneDependentCache.ClearCacheNow += SceneDependentCache_ClearCacheNow;
		}

		public T GetObject(Container container)
		{
			if (_instance == null)
			{
				_instance = UnityEngine.Object.Instantiate(_controllerPrefab);
				_instance.name = _controllerPrefab.name;

				if (_dontDestroyOnLoad)
					UnityEngine.Object.DontDestroyOnLoad(_instance.gameObject);

				container.BuildUp(_instance);
			}

			return _instance;
		}

		public void Dispose()
		{
			IDependent dependentObject = _instance as IDependent;
			if (dependentObject != null)
				dependentObject.OnDispose();

			if (_instance != null)
				UnityEngine.Object.DestroyImmediate(_instance.gameObject);

			SceneDependentCache.ClearCacheNow -= SceneDependentCache_ClearCacheNow;
		}

		private void SceneDependentCache_ClearCacheNow()
		{
			if (!_dontDestroyOnLoad)
				_instance = null;
		}
	}
}
