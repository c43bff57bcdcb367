/*
 * Loads a Unity object of the requested type from a path and delivers it through an observable.
 */
using UniRx;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.ResourceManagement
{
	public interface IResourceManager
	{
		IObservable<T> LoadResourceAsync<T>( string resourcePath ) where T : Object;
	}
}
