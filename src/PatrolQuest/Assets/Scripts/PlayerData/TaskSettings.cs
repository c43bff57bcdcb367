/*
 * Holds one task's designer-set configuration as a ScriptableObject asset and exposes it through
 * read-only properties. Its static helpers copy data between objects by reflection:
 * CreateTaskSettingsFromTemplate builds a fresh instance and fills it from a TaskTemplate, and
 * CopyMatchedFields pairs fields whose normalized names and exact types agree. FieldNameConverter
 * supplies that normalization, so a field written "LevelID" on one side matches "_levelID" on the
 * other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DRARITEC.PatrolQuest.Assets.Scripts.Configs.Settings;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.LocationManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI.HUD.Chase;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.VictoryUI;
using DRARITEC.PatrolQuest.Assets.Scripts.Utilities;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.PlayerData {
    [CreateAssetMenu(fileName = "Task_#_Settings.asset", menuName = "DRARITEC/PatrolQuest/TaskSettings")]
    public class TaskSettings : ScriptableObject {
        [Header("Это магическая мисссия")]
        [SerializeField] private bool _isMagicTask;
        [SerializeField][Header("Тип задания")]
        private TaskType _type;
        [Header("Финальная картинка")]
        [SerializeField] private Sprite _finalImage;
        [Header("Количество стадий")]
        [SerializeField] private int[] _stageCount;

        [CollectionItem(CollectionItemType.Crystal | CollectionItemType.Major)]
        [SerializeField][Header("ID предмета основной коллекции / осколков кристаллов")] 
        private string _majorCollectionItem;
        [SerializeField][Header("ID предметов малой коллекции / целевых объектов для сбора")]
        [CollectionItem(CollectionItemType.Minor | CollectionItemType.Target)]
        private List<string> _targetCollectionItems;
        [Header("Количество девочек на задание")]
        [SerializeField] private int _girlCount = 1;
        [SerializeField][Header("Предустановленные девочки на задание")]
        private Managers.CharacterManagement.CharacterTypes[] _characters;

        [Header("Объект для погони")]
        [SerializeField] private ChaseObject _chaseObject;
        
        [Header("Финальный объект на карте с триггером")]
        [SerializeField]
        private VictoryWindowTrigger _finalObject;
        
        [Header("Иконка целевого объекта на баре прогресса уровня")]
        [SerializeField] 
        private Sprite _targetIcon;

        [Header("Список предустановленных мини-игр")]
        [Offset(20f)]
        [ItemHeader("Мини - игра: [{0}]", "[#]")]
        [BackgroundColor("#ffaa7a")]
        [SerializeField]
        private MinigameItemsWrapper _minigameItems;
        
        public int GirlCount {
            get { return _girlCount; }
        }

        public bool IsMagicTask {
            get { return _isMagicTask; }
        }
    
        public TaskType Type {
            get { return _type; }
        }

        public Sprite FinalImage {
            get { return _finalImage; }
        }

        public int[] StageCount {
            get { return _stageCount; }
        }

        public string MajorCollectionItem {
            get { return _majorCollectionItem; }
        }

        public List<string> TargetCollectionItems {
            get { return _targetCollectionItems; }
        }

        public Managers.CharacterManagement.CharacterTypes[] Characters {
            get { return _characters; }
        }

        public ChaseObject ChaseObject {
            get { return _chaseObject; }
        }

        public VictoryWindowTrigger FinalObject {
            get { return _finalObject; }
        }

        public Sprite TargetIcon {
            get { return _targetIcon; }
        }

        /// <summary>
        /// False when the wrapper is null or empty, so callers can check this before reading
        /// PreDefinedMinigames.
        /// </summary>
        public bool HasPreDefinedMinigames {
            get { return _minigameItems != null && _minigameItems.Count > 0; }
        }
        
        /// <summary>
        /// Builds a new dictionary on each read, keyed by object ID. ToDictionary throws if two
        /// items share a MinigameObjectID, and the call fails on a null wrapper.
        /// </summary>
        public Dictionary<string,Managers.MinigameManagement.MinigameTypes> PreDefinedMinigames {
            get {
                return _minigameItems.ToDictionary(item => item.MinigameObjectID, item => item.MinigameType);        
            }
        }
        
        [Serializable]
        public class MinigameItemsWrapper : AbstractListWrapper<MinigameItem> {}

        [Serializable]
        public class MinigameItem {
            [SerializeField] private string _minigameObjectID;
            [SerializeField] private Managers.MinigameManagement.MinigameTypes _minigameType;
            public string MinigameObjectID {
                get { return _minigameObjectID; }
            }

            public Managers.MinigameManagement.MinigameTypes MinigameType {
                get { return _minigameType; }
            }
        }

        /// <summary>
        /// Creates an in-memory instance with CreateInstance, not a saved asset, then copies every
        /// template field whose normalized name and type match a field here.
        /// </summary>
        public static TaskSettings CreateTaskSettingsFromTemplate(TaskTemplate taskTemplate, bool createAsset = true) {
            TaskSettings settings = CreateInstance<TaskSettings>();
            CopyMatchedFields(settings, taskTemplate);
            return settings;
        }
        
        /// <summary>
        /// Walks the provider's instance fields, public and non-public, and writes each value into
        /// the target field with the same normalized name. Types come from the generic arguments,
        /// not the runtime objects. The provider must be non-null, because GetValue on an instance
        /// field needs an object.
        /// </summary>
        public static void CopyMatchedFields<T, U>(T target, U provider) {
            // Despite the names, typeU holds the target's type and typeT the provider's.
            Type typeU = typeof(T);
            Type typeT = typeof(U);
        
            var fields = typeT.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            // Target fields are keyed by normalized name. If two target fields normalize to the
            // same key, such as "_foo" and "Foo", ToDictionary throws before anything is copied.
            var targetFieldDict = typeU.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).ToDictionary(fieldInfo => FieldNameConverter(fieldInfo));
            foreach (var fieldInfo in fields) {
                string targetFieldName = FieldNameConverter(fieldInfo);
                if (targetFieldDict.ContainsKey(targetFieldName)) {
                    FieldInfo targetField = targetFieldDict[targetFieldName];
                    // The types must be exactly equal, so a field of a derived or convertible type
                    // is skipped rather than assigned.
                    if (targetField.FieldType == fieldInfo.FieldType) {
                        var value = fieldInfo.GetValue(provider);
                        targetField.SetValue(target, value);
                    }
                }
            }
        }

        /// <summary>
        /// Names that already start with an underscore are returned unchanged. For any other name,
        /// the first letter is lowered and an underscore is prefixed, so "LevelID" becomes
        /// "_levelID" and "Track" becomes "_track".
        /// </summary>
        private static string FieldNameConverter(FieldInfo fieldInfo) {
            string fieldName = fieldInfo.Name;
            if (!fieldName.StartsWith("_")) {
                fieldName = "_" + Char.ToLower(fieldName[0]) + fieldName.Remove(0, 1);
            }
            return fieldName;
        }
    }
}
