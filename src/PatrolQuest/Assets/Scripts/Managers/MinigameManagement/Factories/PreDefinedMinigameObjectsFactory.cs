/*
 * Serves the selected task's fixed set of minigame objects in dictionary key order. Init loads one
 * prefab per key from the location's MinigameObjects folder, pools them and starts an enumerator
 * over the keys. Each CreateMinigameObject call advances the enumerator and takes that name's
 * pooled instance. It then restricts the instance's available minigames to the one type mapped to
 * that name.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Factories
{
    using System;
    using System.Collections.Generic;
    using PlayerData;
    using global::UnityDI;
    using UnityEngine;

    public class PreDefinedMinigameObjectsFactory : AbstractMinigameObjectFactory
    {
        // Fields
        private Dictionary<string, MinigameTypes> _preDefinedMinigames;
        private IEnumerator<string> _minigameObjectNamesIterator;

        // Methods
        public override void ClearResources()
        {
            Debug.Log(AdditionalColorConsts.DarkGreen, "[PreDefinedMinigameObjectsFactory::ClearResources]");
            ClearMinigameScenePool();
        }

        public override MinigameObject CreateMinigameObject(Transform placeholderTransform)
        {
            Debug.Log(AdditionalColorConsts.DarkGreen, "[PreDefinedMinigameObjectsFactory::CreateMinigameObject]");
            // Each call consumes one name, so asking for more objects than the task defines
            // throws.
            if (!_minigameObjectNamesIterator.MoveNext())
            {
                throw new IndexOutOfRangeException("[PreDefinedMinigameObjectsFactory] Iterator has reached end of sequence");
            }

            var minigameObjectName = _minigameObjectNamesIterator.Current;
            var minigameObjectInstance = _minigamePool.AllocateInstance(minigameObjectName).GetComponent<MinigameObject>();
            // Clearing first leaves the mapped minigame type as the instance's only option,
            // whatever the prefab listed.
            minigameObjectInstance.AvailableMinigames.Clear();
            minigameObjectInstance.AvailableMinigames.Add(_preDefinedMinigames[minigameObjectName]);

            // After parenting, the local transform is reset so the object sits on the placeholder.
            minigameObjectInstance.transform.SetParent(placeholderTransform);
            minigameObjectInstance.transform.localPosition = Vector3.zero;
            minigameObjectInstance.transform.localRotation = Quaternion.identity;
            minigameObjectInstance.transform.localScale = Vector3.one;
            minigameObjectInstance.ConfigureAspectPositions();

            return minigameObjectInstance;
        }

        public override void Init(string locationID)
        {
            Debug.Log(AdditionalColorConsts.DarkGreen, "[PreDefinedMinigameObjectsFactory::Init]");
            _preDefinedMinigames = TasksManager.SelectedTask.PreDefinedMinigames;
            var minigameObjectPrefabs = new List<MinigameObject>();
            var minigameObjectPrefabsPath = string.Format("Minigames/{0}/MinigameObjects", locationID);
            foreach (var minigameObjectName in _preDefinedMinigames.Keys)
            {
                var minigameObjectPrefabPath = minigameObjectPrefabsPath + "/" + minigameObjectName;
                minigameObjectPrefabs.Add(Resources.Load<MinigameObject>(minigameObjectPrefabPath));
            }

            // The enumerator walks the same keys used to load the prefabs, so each name it yields
            // matches a prefab reserved in the pool.
            _minigameObjectNamesIterator = _preDefinedMinigames.Keys.GetEnumerator();
            InitMinigameScenePool(minigameObjectPrefabs);
        }
    }
}
