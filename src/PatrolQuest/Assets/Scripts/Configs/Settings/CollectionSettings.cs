using System;
using System.Collections.Generic;

using UnityEngine;
using DRARITEC.PatrolQuest.Assets.Scripts.Utilities;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Configs.Settings
{
    /// <summary>
    /// Timings and item lists for the collection screens and victory windows. Durations are Single
    /// values; Tooltip marks them as durations, so they presumably hold seconds.
    /// </summary>
    [Serializable]
    public sealed class CollectionSettings
    {
        /// <summary>
        /// Длительность появления предмета на экране коллекции в меню
        /// </summary>
        [Tooltip("Длительность появления предмета на экране коллекции в меню")]
        [SerializeField]
        private Single _collectionItemFadeDuration = 1;

        /// <summary>
        /// Задержка после открытия окна перед запуском появления предметов на экране коллекции в меню
        /// </summary>
        [Tooltip("Задержка после открытия окна перед запуском появления предметов на экране коллекции в меню")]
        [SerializeField]
        private Single _collectionItemsFadeTimeout = 1;

        /// <summary>
        /// Длительность появления иконки (больше не используется) на экране коллекции в меню
        /// </summary>
        [Tooltip("Длительность появления иконки (больше не используется) на экране коллекции в меню")]
        [SerializeField]
        private Single _progressBarIconCrossFadeDuration = 1;

        /// <summary>
        /// Длительность показа экрана победы на уровне
        /// </summary>
        [SerializeField]
        [Tooltip("Длительность показа экрана победы на уровне")]
        private Single _victoryWindowCloseTimeout = 2;
 
        /// <summary>
        /// Длительность показа экрана победы на уровне
        /// </summary>
        [Tooltip("Длительность показа экрана победы на уровне")]
        [SerializeField]
        private Single _finalVictoryWindowCloseTimeout = 7;

        /// <summary>
        /// Длительность появления предмета на экране коллекции в игре
        /// </summary>
        [Tooltip("Длительность появления предмета на экране коллекции в игре")]
        [SerializeField]
        private Single _gameCollectionItemFadeDuration = 0.5f;

        /// <summary>
        /// Задержка после открытия окна перед запуском появления предметов на экране коллекции в игре
        /// </summary>
        [SerializeField]
        [Tooltip("Задержка после открытия окна перед запуском появления предметов на экране коллекции в игре")]
        private Single _gameCollectionItemFadeTimeout = 0.5f;

        /// <summary>
        /// Продолжительность анимации панча предмета на экране коллекции в игре
        /// </summary>
        [Tooltip("Продолжительность анимации панча предмета на экране коллекции в игре")]
        [SerializeField]
        private Single _gameCollectionItemPunchDuration = 1f;

        /// <summary>
        /// Задержка перед закрытием окна
        /// </summary>
        [SerializeField]
        [Tooltip("Задержка перед закрытием окна")]
        private Single _gameCollectionWindowCloseTimeout = 0.5f;

        /// <summary>
        /// Задержка перед закрытием окна коллекции в меню и показом главного меню
        /// </summary>
        [SerializeField]
        [Tooltip("Задержка перед закрытием окна коллекции в меню и показом главного меню")]
        private Single _collectionWindowCloseTimeout = 0.5f;

        /// <summary>
        /// The four serialized wrappers hold the item lists that designers edit; the public list
        /// properties return their Items.
        /// </summary>
        [SerializeField]
        private CollectionItemsWrapper _majorCollectionItems;
        [SerializeField]
        private CollectionItemsWrapper _minorCollectionItems;
        [SerializeField]
        private CollectionItemsWrapper _targetCollectionItems;
        [SerializeField]
        private CollectionItemsWrapper _crystalCollectionItems;

        /// <summary>
        /// Инфо об основных предметах коллекции (используется во всем приложении)
        /// </summary>
        private static List<CollectionItemInfo> _editorMajorCollectionItems;

        /// <summary>
        /// Инфо о второстепенных предметах коллекции (используется в редакторе)
        /// </summary>
        private static List<CollectionItemInfo> _editorMinorCollectionItems;

        /// <summary>
        /// Инфо о целевых предметах коллекции (используется в редакторе)
        /// </summary>
        private static List<CollectionItemInfo> _editorTargetCollectionItems;
        
        /// <summary>
        /// Инфо о предметах коллекции - кристаллов (используется в редакторе)
        /// </summary>
        private static List<CollectionItemInfo> _editorCrystalCollectionItems;

        /// <summary>
        /// Задержка перед закрытием окна коллекции в меню и показом главного меню
        /// </summary>
        public Single CollectionWindowCloseTimeout => _collectionWindowCloseTimeout;

        /// <summary>
        /// Длительность появления предмета на экране коллекции в меню
        /// </summary>
        public Single CollectionItemFadeDuration => _collectionItemFadeDuration;

        /// <summary>
        /// Задержка после открытия окна перед запуском появления предметов на экране коллекции в меню
        /// </summary>
        public Single CollectionItemsFadeTimeout => _collectionItemsFadeTimeout;

        /// <summary>
        /// Длительность появления иконки (больше не используется) на экране коллекции в меню
        /// </summary>
        public Single ProgressBarIconCrossFadeDuration => _progressBarIconCrossFadeDuration;

        /// <summary>
        /// Длительность показа экрана победы на уровне
        /// </summary>
        public Single VictoryWindowCloseTimeout => _victoryWindowCloseTimeout;

        /// <summary>
        /// Длительность показа экрана победы на уровне
        /// </summary>
        public Single FinalVictoryWindowCloseTimeout => _finalVictoryWindowCloseTimeout;

        /// <summary>
        /// Длительность появления предмета на экране коллекции в игре
        /// </summary>
        public Single GameCollectionItemFadeDuration => _gameCollectionItemFadeDuration;

        /// <summary>
        /// Задержка после открытия окна перед запуском появления предметов на экране коллекции в игре
        /// </summary>
        public Single GameCollectionItemFadeTimeout => _gameCollectionItemFadeTimeout;

        /// <summary>
        /// Продолжительность анимации панча предмета на экране коллекции в игре
        /// </summary>
        public Single GameCollectionItemPunchDuration => _gameCollectionItemPunchDuration;

        /// <summary>
        /// Задержка перед закрытием окна
        /// </summary>
        public Single GameCollectionWindowCloseTimeout => _gameCollectionWindowCloseTimeout;
        
        /// <summary>
        /// Основные предметы коллекции
        /// </summary>
        public List<CollectionItemInfo> MajorCollectionItems => _majorCollectionItems.Items;
        
        /// <summary>
        /// Второстепенные предметы коллекции
        /// </summary>
        public List<CollectionItemInfo> MinorCollectionItems => _minorCollectionItems.Items;
        
        /// <summary>
        /// Целевые предметы коллекции
        /// </summary>
        public List<CollectionItemInfo> TargetCollectionItems => _targetCollectionItems.Items;
        
        /// <summary>
        /// Кристальные предметы коллекции
        /// </summary>
        public List<CollectionItemInfo> CrystalCollectionItems => _crystalCollectionItems.Items;

        /// <summary>
        /// Индексация по основным предметам коллекции
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public String this[String id]
        {
            get
            {
                // Only the major items are searched. Minor, target and crystal IDs always take the
                // not-found branch.
                CollectionItemInfo result = MajorCollectionItems.Find(item => item.ID == id);

                if (result != null)
                {
                    // A found item whose name is null or empty gives an empty string, so callers
                    // never get null from this branch.
                    return String.IsNullOrEmpty(result.Name) ? String.Empty : result.Name;
                }

                // A missing ID is logged as an error instead of throwing, and the caller gets an
                // empty string. It cannot tell this apart from an item with an empty name.
                Debug.LogError("[CollectionSettings::By string getter] Collection item \"" + id + "\" was not found.");
                return String.Empty;
            }
        }

        /// <summary>
        /// Инфо об основных предметах коллекции (используется во всем приложении)
        /// </summary>
        public static List<CollectionItemInfo> EditorMajorCollectionItems => _editorMajorCollectionItems;

        /// <summary>
        /// Инфо о второстепенных предметах коллекции (используется в редакторе)
        /// </summary>
        public static List<CollectionItemInfo> EditorMinorCollectionItems => _editorMinorCollectionItems;

        /// <summary>
        /// Инфо о целевых предметах коллекции (используется в редакторе)
        /// </summary>
        public static List<CollectionItemInfo> EditorTargetCollectionItems => _editorTargetCollectionItems;

        /// <summary>
        /// Инфо о предметах коллекции - кристаллов (используется в редакторе)
        /// </summary>
        public static List<CollectionItemInfo> EditorCrystalCollectionItems => _editorCrystalCollectionItems;

        /// <summary>
        /// A concrete subclass of the generic wrapper, so Unity can serialize each of the four
        /// lists.
        /// </summary>
        [Serializable]
        private class CollectionItemsWrapper : AbstractListWrapper<CollectionItemInfo>
        {}
    }

    /// <summary>
    /// An ID and display name pair for one collection item; the ID is compared as an exact string.
    /// </summary>
    [Serializable]
    public sealed class CollectionItemInfo
    {
        [SerializeField]
        private String _id;

        [SerializeField]
        private String _name;

        #region Свойства

        /// <summary>
        /// Идентификатор предмета коллекции
        /// </summary>
        public String ID => _id;

        /// <summary>
        /// Название предмета коллекции
        /// </summary>
        public String Name => _name;

        #endregion
    }
}
