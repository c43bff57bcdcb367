/*
 * Turns a character ID into a spawned object. The ID is formatted into a subclass-supplied path
 * template, the prefab is loaded through the resource manager, then instantiated. The generic
 * subclass then adds a controller through AddController. A failed instantiation or a null
 * controller is reported as an observable error rather than an exception at the call site.
 */
using System;
using DRARITEC.PatrolQuest.Assets.Scripts.Common;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.ResourceManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;
using JetBrains.Annotations;
using UniRx;
using UnityDI;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement.Factories
{
    public abstract class AbstractCharacterFactory
    {
        [Dependency, UsedImplicitly]
        public IResourceManager ResourceManager { private get; set; }

        [Dependency, UsedImplicitly]
        public SkinManager SkinManager { protected get; set; }

        [Dependency, UsedImplicitly]
        public TasksManager TasksManager { protected get; set; }

        /// <summary>
        /// Must return a format string with a {0} placeholder, which is filled with the character
        /// ID.
        /// </summary>
        protected abstract string GetCharacterPrefabsPath();

        protected IObservable<GameObject> CreateCharacterGameObject(string characterID)
        {
            return LoadCharacterAsync(characterID)
                .SelectMany(characterPrefab =>
                {
                    var characterGameObject = UnityEngine.Object.Instantiate(characterPrefab);

                    if (characterGameObject)
                    {
                        // Renames the clone to the prefab's name, dropping the "(Clone)" suffix
                        // Unity adds.
                        characterGameObject.name = characterPrefab.name;
                        return Observable.Return(characterGameObject);
                    }

                    var message =
                        string.Format("Character was not created!\n" +
                                      "\tCharacterID: {0}\n", characterID);

                    // Failure travels as an OnError on the returned sequence.
                    return Observable.Throw<GameObject>(new Exception(message));
                });
        }

        private IObservable<GameObject> LoadCharacterAsync(string characterID)
        {
            string prefabPath = string.Format(GetCharacterPrefabsPath(), characterID);
            return ResourceManager.LoadResourceAsync<GameObject>(prefabPath);
        }
    }


    public abstract class AbstractCharacterFactory<TController> : AbstractCharacterFactory
                                                                , ICharacterFactory<TController>
    {
        /// <summary>
        /// Each GameObject from CreateCharacterGameObject is passed to AddController; a non-null
        /// controller is emitted and a null one becomes an error naming the controller type.
        /// </summary>
        public IObservable<TController> CreateCharacter(string characterID)
        {
            return CreateCharacterGameObject(characterID)
                .SelectMany(characterGameObject =>
                {
                    TController controller = AddController(characterGameObject);

                    if (controller != null)
                    {
                        return Observable.Return(controller);
                    }

                    var message =
                        string.Format("Character controller was not created!\n" +
                                      "\tType:{0}\n", typeof(TController));

                    return Observable.Throw<TController>(new Exception(message));
                });
        }

        /// <summary>
        /// Subclasses attach and return the controller for the new object, or null to signal
        /// failure.
        /// </summary>
        protected abstract TController AddController(GameObject characterGameObject);
    }
}
