/*
 * Keeps pre-built, inactive copies of prefabs under one root object, with one child object per
 * named pool. ReservePool fills a pool once. AllocateInstance hands out a pool's first child and
 * moves it to the end, so allocations cycle through the copies. FreeInstance deactivates an
 * instance. Dispose destroys the root together with every pool and instance under it.
 */
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement
{
    /// <summary>
    /// Object pool for scene minigames
    /// </summary>
    public class MinigameScenePool
    {
        #region Fields

        private GameObject _poolRoot;

        #endregion // Fields

        #region Constructor

        /// <summary>
        /// Creates the root immediately; with no parent given it sits at the scene's top level.
        /// </summary>
        public MinigameScenePool(Transform parent = null)
        {
            _poolRoot = new GameObject("MinigameScenePool");
            if (parent != null)
            {
                _poolRoot.transform.parent = parent;
            }
        }

        #endregion // Constructor

        #region Methods

        /// <summary>
        /// A second call with an existing pool name does nothing, so the pool is not resized and no
        /// extra copies are made.
        /// </summary>
        public void ReservePool(string poolName, GameObject prefab, int count)
        {
            if (null == _poolRoot.transform.Find(poolName))
            {
                AddPool(poolName, prefab, count);
            }
        }

        /// <summary>
        /// Logs an error and returns null when no pool has this name.
        /// </summary>
        public GameObject AllocateInstance(string prefabName)
        {
            var pool = _poolRoot.transform.Find(prefabName);
            if (null != pool)
            {
                return AllocInstanceFromPool(pool);
            }
            else
            {
                Debug.LogError("[MinigameScenePool::AllocInstance] Pool with name [" + prefabName + "] wasn't found");
            }
            return null;
        }

        /// <summary>
        /// Same lookup as the overload above, but also places the instance at the given position
        /// and rotation.
        /// </summary>
        public GameObject AllocateInstance(string prefabName, Vector3 position, Quaternion rotation)
        {
            var pool = _poolRoot.transform.Find(prefabName);
            if (null != pool)
            {
                var instance = AllocInstanceFromPool(pool);
                instance.transform.position = position;
                instance.transform.rotation = rotation;
                return instance;
            }
            else
            {
                Debug.LogError("[MinigameScenePool::AllocInstance] Pool with name [" + prefabName + "] wasn't found");
            }
            return null;
        }

        /// <summary>
        /// Moves the instance back under the first pool whose name equals the instance's name.
        /// Instances are named after the prefab, so a match needs the pool to be named like the
        /// prefab. The instance is deactivated whether or not a pool matches.
        /// </summary>
        public void FreeInstance(GameObject instance)
        {
            foreach (Transform child in _poolRoot.transform)
            {
                if (child.name == instance.name && !(instance.transform.parent == _poolRoot.transform))
                {
                    instance.transform.parent = child;
                    break;
                }
            }
            instance.SetActive(false);
        }

        #endregion // Methods

        #region Helper methods

        /// <summary>
        /// Each copy is renamed to the prefab name, dropping the "(Clone)" suffix, and starts
        /// inactive. The pool root is attached only after all copies are made.
        /// </summary>
        private void AddPool(string poolName, GameObject prefab, int count)
        {
            var root = new GameObject(poolName);
            for (int i = 0; i < count; i++)
            {
                var instance = (GameObject)GameObject.Instantiate(prefab);
                instance.name = prefab.name;

                instance.transform.SetParent(root.transform);
                instance.SetActive(false);
            }
            root.transform.SetParent(_poolRoot.transform);
        }

        /// <summary>
        /// Instances stay children of the pool after allocation. With a pool of 3, the fourth
        /// allocation hands out the first copy again, even if it is still in use. An empty pool has
        /// no child 0, so the call fails.
        /// </summary>
        private GameObject AllocInstanceFromPool(Transform pool)
        { 
            var allocatedInstance = pool.transform.GetChild(0);
            allocatedInstance.SetAsLastSibling();
            // Deactivating and then activating re-runs the instance's enable handling, even if it
            // was already active.
            allocatedInstance.gameObject.SetActive(false);
            allocatedInstance.gameObject.SetActive(true);
            return allocatedInstance.gameObject;
        }
        /// <summary>
        /// Destroying the root also destroys every pool and instance. Later calls would use a null
        /// root.
        /// </summary>
        public void Dispose()
        {
            GameObject.Destroy(_poolRoot);
            _poolRoot = null;
        }
        #endregion  // Helper methods
    }
}
