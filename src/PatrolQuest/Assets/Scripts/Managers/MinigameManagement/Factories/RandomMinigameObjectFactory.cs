/*
 * Picks minigame objects at random, favouring objects whose minigames suit more of the location's
 * selected characters. Init loads the location's objects and drops those excluded for the current
 * level or for completed tasks. It weights each remaining object by its count of distinct selected
 * character types and pools those with a weight above zero. CreateMinigameObject cubes the
 * weights, groups candidates by weight, runs a roulette over the distinct weights and picks
 * uniformly within the chosen group. Each pick is recorded so objects are not repeated until all
 * have been used.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Factories
{
    using System.Collections.Generic;
    using System.Linq;
    using Managers.CharacterManagement;
    using global::UnityDI;
    using UnityEngine;

    public class RandomMinigameObjectFactory : AbstractMinigameObjectFactory
    {
        // Constants
        private const int Power = 3;

        // Fields
        private Dictionary<MinigameObject, int> _minigameObjectWeigts;
        /// <summary>
        /// Objects already returned in the current cycle, in pick order.
        /// </summary>
        private List<MinigameObject> _previouslySelectedMinigameObjects;

        // Properties
        [Dependency]
        public MinigameManager MinigameManager { private get; set; }

        // Methods
        public override void ClearResources()
        {
            Debug.Log(AdditionalColorConsts.DarkGreen, "[RandomMinigameObjectFactory::ClearResources]");
            ClearMinigameScenePool();
            _minigameObjectWeigts.Clear();
            _previouslySelectedMinigameObjects.Clear();
        }

        public override MinigameObject CreateMinigameObject(Transform placeholderTransform)
        {
            Debug.Log(AdditionalColorConsts.DarkGreen, "[RandomMinigameObjectFactory::CreateMinigameObject]");

            //       group by weight
            var weightToMinigameObjects = new Dictionary<int, List<MinigameObject>>();
            var weights = new List<int>();

            // Once every candidate has been picked, a new cycle starts.
            if (_previouslySelectedMinigameObjects.Count == _minigameObjectWeigts.Keys.Count)
            {
                _previouslySelectedMinigameObjects.Clear();
            }

            // Keeps the objects whose available minigames do not include the current minigame
            // type.
            var minigameObjectsWithCurrentMinigame = _minigameObjectWeigts.Keys.Where(minigameObject => !minigameObject.AvailableMinigames.Contains(MinigameManager.CurrentMinigameType));
            var availabledMinigameObjects = _minigameObjectWeigts.Keys.Except(_previouslySelectedMinigameObjects);
            var intersectAvailableMinigameObjects = availabledMinigameObjects.Intersect(minigameObjectsWithCurrentMinigame);
            // When no unused object passes that check, the candidates become every object that
            // passes it except the one picked last, and a new cycle starts.
            if (intersectAvailableMinigameObjects.Count() < 1)
            {
                intersectAvailableMinigameObjects = minigameObjectsWithCurrentMinigame.Where(minigameObject => minigameObject != _previouslySelectedMinigameObjects.Last()).ToList();
                _previouslySelectedMinigameObjects.Clear();
            }

            // Each weight is cubed and candidates are bucketed by that value; weights holds each
            // distinct value once.
            foreach (var minigameObject in intersectAvailableMinigameObjects)
            {
                var weight = ToExponentialWeight(_minigameObjectWeigts[minigameObject], Power);

                if (!weights.Contains(weight))
                {
                    weights.Add(weight);
                }

                if (!weightToMinigameObjects.ContainsKey(weight))
                {
                    weightToMinigameObjects[weight] = new List<MinigameObject>();
                }

                weightToMinigameObjects[weight].Add(minigameObject);
            }

            //       define weight distribution for each weight
            var randomWeight = weights.Sum();

            //       calculate roulete
            var sortedWeights = weights.OrderBy(weight => weight);
            // Roulette over the distinct weights, smallest first. With weights 1 and 8 the sum is
            // 9: a draw of 1 selects group 1 and draws 2 to 9 select group 8. A group's chance
            // therefore follows its weight value, not its member count.
            var selectedWeight = Random.Range(1, randomWeight + 1);
            var selectedWeightGroup = 0;
            foreach (var weight in sortedWeights)
            {
                selectedWeight -= weight;
                if (selectedWeight <= 0)
                {
                    selectedWeightGroup = weight;
                    break;
                }
            }

            //		get list of minigames objects and random some object
            var minigameObjects = weightToMinigameObjects[selectedWeightGroup];
            // Uniform pick inside the chosen group; the integer Random.Range excludes its upper
            // bound.
            var resultMinigameObject = minigameObjects.ElementAt(Random.Range(0, minigameObjects.Count()));
            _previouslySelectedMinigameObjects.Add(resultMinigameObject);

            //		instantiate and return object
            var minigameObjectInstance = _minigamePool.AllocateInstance(resultMinigameObject.name).GetComponent<MinigameObject>();
            minigameObjectInstance.transform.SetParent(placeholderTransform);
            minigameObjectInstance.transform.localPosition = Vector3.zero;
            minigameObjectInstance.transform.localRotation = Quaternion.identity;
            minigameObjectInstance.transform.localScale = Vector3.one;
            minigameObjectInstance.ConfigureAspectPositions();

            return minigameObjectInstance;
        }

        public override void Init(string locationID)
        {
            Debug.Log(AdditionalColorConsts.DarkGreen, "[RandomMinigameObjectFactory::Init]");
            var filteredMinigameObjects = FilterMinigameObjects(locationID);
            _minigameObjectWeigts = new Dictionary<MinigameObject, int>();
            _previouslySelectedMinigameObjects = new List<MinigameObject>();
            foreach (var minigameObject in filteredMinigameObjects)
            {
                var availableCharacters = new List<CharacterTypes>();
                foreach (var availableMinigame in minigameObject.AvailableMinigames)
                {
                    // Each minigame is mapped to a character type and normalised with
                    // FairyToDefault. The type is counted once, and only if the location has that
                    // character selected.
                    var characterType = CharactersToMinigames.GetCharacterType(availableMinigame);
                    characterType = characterType.FairyToDefault();
                    if (!CharacterManager.GetLocationSelectedCharacters().Contains(characterType))
                    {
                        continue;
                    }

                    if (availableCharacters.Contains(characterType))
                    {
                        continue;
                    }

                    availableCharacters.Add(characterType);
                }

                // Objects that no selected character can play stay out of both the weights and the
                // pool.
                if (availableCharacters.Count > 0)
                {
                    _minigameObjectWeigts[minigameObject] = availableCharacters.Count;
                }
            }

            InitMinigameScenePool(_minigameObjectWeigts.Keys);
        }

        private IEnumerable<MinigameObject> FilterMinigameObjects(string locationID)
        {
            var minigameObjectPrefabsPath = string.Format("Minigames/{0}/MinigameObjects", locationID);

            // Drops objects that SkipForLevel reports for the selected task's level and those
            // SkipForLevels reports for the completed task IDs; the query is lazy and runs when
            // Init enumerates it.
            return Resources.LoadAll<MinigameObject>(minigameObjectPrefabsPath)
                            .Where(minigameObject => !minigameObject.SkipForLevel(TasksManager.SelectedTask.LevelID, MinigameObject.ExclusionConditions.ForLevel))
                            .Where(minigameObject => !minigameObject.SkipForLevels(PersistentData.Progress.TaskIdComplete));
        }

        ///<summary>
        ///Сооздает группу объектов с комментариями для каких уровней она будет пропущена
        /// и после их удаляет из подготовленного списка объектов для отображения
        ///</summary>
        private IEnumerable<MinigameObject> BetterFilterMinigameObjects(string locationID)
        {
            var minigameObjectPrefabsPath = string.Format("Minigames/{0}/MinigameObjects", locationID);

            var minigameObjectsWithSkipLevels = Resources.LoadAll<MinigameObject>(minigameObjectPrefabsPath)
                                                         .Where(minigameObject => !minigameObject.SkipForLevel(TasksManager.SelectedTask.LevelID, MinigameObject.ExclusionConditions.ForLevel));

            // Builds a lookup from each exclusion level ID to lists of the objects excluded for
            // that level.
            var groupedMinigameObjects = minigameObjectsWithSkipLevels.SelectMany(mO => mO.ExclusionLevels().GroupBy(levelID => levelID, _ => mO))
                                                                          .ToLookup(g => g.Key, g => g.ToList());

            // Collects the objects listed under each completed task ID; a lookup yields an empty
            // sequence for IDs with no entry, and Except also removes duplicates.
            var minigameObjectsToSkip = PersistentData.Progress.TaskIdComplete.SelectMany(levelID => groupedMinigameObjects[levelID].SelectMany(g => g.ToList()));

            return minigameObjectsWithSkipLevels.Except(minigameObjectsToSkip);
        }

        private int ToExponentialWeight(int weight, int power)
        {
            // Rounds the float power back to an int; weight 2 with power 3 gives 8.
            return Mathf.RoundToInt(Mathf.Pow(weight, power));
        }

        private int ToLinearWeight(int weight, int factor = 1)
        {
            return factor * weight;
        }
    }
}
