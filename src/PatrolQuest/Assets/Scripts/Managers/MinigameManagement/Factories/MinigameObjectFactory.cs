/*
 * Front factory for a level's minigame scene objects. Init picks a delegate from the selected
 * task, resolved through the scene DI builder: the predefined factory when the task has predefined
 * minigames, otherwise the random one. It then initialises that delegate with the location.
 * Regular creation, disabling and clearing are forwarded to the delegate, while boss and victory
 * objects are built here directly. InitBoss must run before CreateBossMinigameObject and
 * CreateVictoryObject, since both read the cached boss prefab.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Factories
{
    using System.Linq;
    using Managers.CharacterManagement;
    using Managers.UIManagement.Controllers.VictoryUI;
    using PlayerData;
    using global::UnityDI;
    using global::UnityDI.SceneObjectBinding;
    using UnityEngine;

    public class MinigameObjectFactory : IMinigameObjectFactory
    {
        // Fields
        private BossMinigameObject _bossMinigameObjectPrefab;
        /// <summary>
        /// Set by Init; until then CreateMinigameObject and DisableMinigameObject have no delegate,
        /// while ClearResources checks for null.
        /// </summary>
        private IMinigameObjectFactory _minigameObjectFactory;

        // Properties
        [Dependency]
        public CharacterManager CharacterManager { private get; set; }
        [Dependency]
        public TasksManager TasksManager { private get; set; }
        [Dependency]
        public PersistentData PersistentData { private get; set; }

        // Methods
        public void Init(string locationID)
        {
            if (!TasksManager.SelectedTask.HasPreDefinedMinigames)
            {
                _minigameObjectFactory = ExtendedSceneObject.Builder.Resolve<RandomMinigameObjectFactory>();
            }
            else
            {
                _minigameObjectFactory = ExtendedSceneObject.Builder.Resolve<PreDefinedMinigameObjectsFactory>();
            }

            _minigameObjectFactory.Init(locationID);
        }

        public void InitBoss(string locationID)
        {
            // For location "X" this gives "Minigames/X/MinigameObjects"; the first
            // BossMinigameObject found there is cached, and First throws if the folder holds none.
            var bossMinigameObjectPath = string.Format("Minigames/{0}/MinigameObjects", locationID);
            var minigameObjectPrefabs = Resources.LoadAll<BossMinigameObject>(bossMinigameObjectPath);
            _bossMinigameObjectPrefab = minigameObjectPrefabs.First();
        }

        public void ClearResources()
        {
            if (_minigameObjectFactory != null)
            {
                _minigameObjectFactory.ClearResources();
            }
        }

        public MinigameObject CreateMinigameObject(Transform placeholderTransform)
        {
            return _minigameObjectFactory.CreateMinigameObject(placeholderTransform);
        }

        public BossMinigameObject CreateBossMinigameObject(Transform placeholderTransform)
        {
            var bossObject = Object.Instantiate(_bossMinigameObjectPrefab);
            bossObject.transform.SetParent(placeholderTransform);
            // After parenting, the local transform is reset so the boss sits exactly on the
            // placeholder at its own scale, and the name drops Unity's "(Clone)" suffix.
            bossObject.transform.localPosition = Vector3.zero;
            bossObject.transform.localRotation = Quaternion.identity;
            bossObject.transform.localScale = Vector3.one;
            bossObject.name = _bossMinigameObjectPrefab.name;
            bossObject.ConfigureAspectPositions();
            return bossObject;
        }

        public VictoryWindowTrigger CreateVictoryObject(Transform placeholderTransform)
        {
            VictoryWindowTrigger victoryWindowTrigger;
            // Chase tasks take the trigger from their chase object and, if it is missing, log and
            // return null; other tasks use their own FinalObject, falling back to the first task's
            // loaded settings.
            if (TasksManager.SelectedTask.Type == TaskType.Chase)
            {
                if (TasksManager.SelectedTask.ChaseObject == null)
                {
                    Debug.LogError("[MinigameObjectFactory::CreateVictoryObject] Failed to get chase object for task: " + TasksManager.SelectedTask.LevelID);
                    return null;
                }

                victoryWindowTrigger = TasksManager.SelectedTask.ChaseObject.VictoryObject;
            }
            else
            {
                victoryWindowTrigger = TasksManager.SelectedTask.FinalObject
                                                ?? TasksManager.Tasks[0].LoadSettings().FinalObject;
            }

            var victoryInstance = Object.Instantiate(victoryWindowTrigger);
            victoryInstance.transform.SetParent(placeholderTransform);
            victoryInstance.transform.localPosition = Vector3.zero;
            victoryInstance.transform.localRotation = Quaternion.identity;
            victoryInstance.transform.localScale = Vector3.one;
            // The instance is named after the cached boss prefab, so InitBoss must have run before
            // this call.
            victoryInstance.name = _bossMinigameObjectPrefab.name;

            return victoryInstance;
        }

        public void DisableMinigameObject(GameObject minigameObject)
        {
            _minigameObjectFactory.DisableMinigameObject(minigameObject);
        }
    }
}
