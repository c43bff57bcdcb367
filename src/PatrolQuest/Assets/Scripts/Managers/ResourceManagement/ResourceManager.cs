/*
 * Loads a Unity Resources asset asynchronously and exposes it as an observable that yields the
 * typed asset once or fails with an exception.
 */
using System;
using UniRx;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.ResourceManagement
{
    public class ResourceManager : IResourceManager
    {
        public IObservable<T> LoadResourceAsync<T>(string resourcePath) where T : Object
        {
            // A null or empty path fails at once, without touching Resources.
            if (string.IsNullOrEmpty(resourcePath))
            {
                return Observable.Throw<T>(new Exception("Load all resources exception"));
            }

            return Resources.LoadAsync<T>(resourcePath)
                .AsAsyncOperationObservable()
                .Where(resourceRequest => resourceRequest.isDone)
                .FirstOrDefault()
                .SelectMany(resourceRequest =>
                {
                    T resource = resourceRequest.asset as T;

                    // The UnityEngine.Object bool check treats both a missing asset and one of
                    // another type (nulled by the as cast) as not found. The error names the type
                    // and the path.
                    if (!resource)
                    {
                        string message = string.Format("Resource not found!\n\tType: {0}\n\tPath: {1}\n",
                            typeof(T), resourcePath);
                        return Observable.Throw<T>(new Exception(message));
                    }

                    return Observable.Return(resource);
                });
        }
    }
}
