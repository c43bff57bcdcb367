/*
 * Base for factories that build one controller type. CreateMinigame loads the controller prefab
 * asynchronously from a path built from the location ID and the minigame object's name. It
 * instantiates the prefab under that object with a reset local transform, sets its container
 * renderer and object, and returns it. GetMinigameType reads the type from the MinigameType
 * attribute on the controller class.
 */
using System;
using System.Linq;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.ResourceManagement;
using UniRx;
using UnityDI;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Factories
{
    public abstract class AbstractMinigameFactory<TController> : IMinigameFactory
        where TController : Component, IMinigameController
    {
        [Dependency] public IResourceManager ResourceManager { private get; set; }

        MinigameTypeAttribute _minigameTypeAttribute;

        public IObservable<IMinigameController> CreateMinigame(string locationID, AbstractMinigameObject minigameObject, MinigameContainer minigameContainer)
        {
            return LoadMinigameAsync(locationID, minigameObject.name)
                 .SelectMany(minigamePrefab => {
                     Debug.LogFormat("Create minigame " + typeof(TController).Name);
                     var minigame = UnityEngine.Object.Instantiate(minigamePrefab);
                     Debug.Log("Minigame prefab instantiate = " + minigame.name);
                     // A failed instantiate becomes an error on the stream, naming the location
                     // and object, rather than a null controller.
                     if (minigame) {
                         minigame.name = minigamePrefab.name;
                         minigame.transform.parent = minigameObject.transform;
                         minigame.transform.localPosition = Vector3.zero;
                         minigame.transform.localScale = Vector3.one;
                         minigame.transform.localRotation = Quaternion.identity;

                         minigame.MinigameContainerRenderer = minigameContainer.SpriteRenderer;
                         minigame.MinigameObject = minigameObject;

                         return Observable.Return((IMinigameController)minigame);
                     }
                     var message = string.Format("Could not create minigame!\n\tLocationID: {0}\n\tMinigameObject Name: {1}", locationID, minigameObject.name);
                     return Observable.Throw<IMinigameController>(new Exception(message));
                 });
        }

        IObservable<TController> LoadMinigameAsync(string locationID, string minigameObjectID)
        {
            // The subclass path is a format pattern with {0} for the location ID and {1} for the
            // object name; the pattern "A/{0}/{1}" with "L1" and "Tree" gives "A/L1/Tree".
            var minigamePath = string.Format(GetMinigamePrefabsPath(), locationID, minigameObjectID);
            return ResourceManager.LoadResourceAsync<TController>(minigamePath);
        }

        protected abstract string GetMinigamePrefabsPath();

        public MinigameTypes GetMinigameType()
        {
            if (_minigameTypeAttribute == null)
            {
                // Takes the generic argument of the direct base type, so the concrete factory must
                // derive straight from AbstractMinigameFactory<T>. A factory over
                // WindMinigameController yields MinigameTypes.Wind, and the result is cached after
                // the first call.
                var type = GetType().BaseType.GetGenericArguments().First();
                _minigameTypeAttribute = MinigameTypeHelper.GetAttribute<MinigameTypeAttribute>(type);
            }

            return _minigameTypeAttribute.MinigameType;
        }
    }
}
