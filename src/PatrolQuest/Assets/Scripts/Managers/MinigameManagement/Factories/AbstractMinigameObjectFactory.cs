/*
 * Base for factories that hand out pooled minigame objects. A subclass loads its prefabs and
 * passes them to InitMinigameScenePool, which reserves one instance of each. The subclass then
 * allocates instances by prefab name, instances come back through DisableMinigameObject, and
 * ClearMinigameScenePool releases the pool.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Factories
{
    using System.Collections.Generic;
    using Managers.CharacterManagement;
    using PlayerData;
    using global::UnityDI;
    using UnityEngine;

    public abstract class AbstractMinigameObjectFactory : IMinigameObjectFactory
    {
        // Fields
        protected MinigameScenePool _minigamePool;

        // Properties
        [Dependency]
        public CharacterManager CharacterManager { protected get; set; }
        [Dependency]
        public TasksManager TasksManager { protected get; set; }
        [Dependency]
        public PersistentData PersistentData { protected get; set; }

        // Methods
        public void DisableMinigameObject(GameObject minigameObject)
        {
            // Needs InitMinigameScenePool to have run first, since _minigamePool is only created
            // there.
            _minigamePool.FreeInstance(minigameObject);
        }

        protected void InitMinigameScenePool(IEnumerable<MinigameObject> minigameObjects)
        {
            _minigamePool = new MinigameScenePool();
            foreach (var minigameObject in minigameObjects)
            {
                // The prefab's name is the key that subclasses later pass to AllocateInstance,
                // with one instance reserved for each prefab.
                _minigamePool.ReservePool(minigameObject.name, minigameObject.gameObject, 1);
            }
        }

        protected void ClearMinigameScenePool()
        {
            _minigamePool.Dispose();
        }

        // IMinigameObjectFactory implementation
        public abstract MinigameObject CreateMinigameObject(Transform placeholderTransform);
        public abstract void ClearResources();
        public abstract void Init(string locationID);
    }
}
