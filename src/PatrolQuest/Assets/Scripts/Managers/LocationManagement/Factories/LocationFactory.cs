/*
 * Builds a location asynchronously. The location ID becomes a resource path, for example "City"
 * gives "Locations/City". The loaded prefab is instantiated and given the prefab's own name, so
 * Unity's clone suffix is dropped. A fresh LocationController is attached, and the observable
 * emits that controller. When instantiation fails, the observable errors with a message naming the
 * ID.
 */
using System;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.LocationManagement.Controllers;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.ResourceManagement;
using UnityDI;
using UnityEngine;
using UniRx;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.LocationManagement.Factories
{
	public class LocationFactory : ILocationFactory
	{
		[Dependency]
		public IResourceManager ResourceManager { private get; set; }

		public IObservable<ILocationController> CreateLocation(string locationID)
		{
			return LoadLocationAsync(locationID).SelectMany(locationPrefab =>
			{
				GameObject location = UnityEngine.Object.Instantiate(locationPrefab);
				if (location)
				{
					location.name = locationPrefab.name;
					// The controller is added at runtime rather than expected on the prefab.
					return Observable.Return(location.AddComponent<LocationController>() as ILocationController);
				}
				string messageString = string.Format("Location was not instantiated!\n\tLocationID: {0}\n", locationID);

				return Observable.Throw<ILocationController>(new Exception(messageString));
			});
		}

		private IObservable<GameObject> LoadLocationAsync(string locationID)
		{
			string locationPath = string.Format("Locations/{0}", locationID);
			return ResourceManager.LoadResourceAsync<GameObject>(locationPath);
		}
	}
}
