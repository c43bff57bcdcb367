/*
 * Serializable inspector data for one task: its number, kind, track, icons, stage counts,
 * collection item IDs, girl count, optional preset minigames, unlock setting, preset characters,
 * and chase and finish objects. TasksContainer keeps a list of these templates and can renumber
 * LevelID, rewrite Description and turn templates into settings. The CollectionItem attributes tag
 * which kinds of collection item each ID field accepts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRARITEC.PatrolQuest.Assets.Scripts.Configs.Settings;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.LocationManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI.HUD.Chase;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.VictoryUI;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.PlayerData
{
    [Serializable]
    public class TaskTemplate
    {
        [Header("Номер задания")]
        public int LevelID = 1;

        [Header("Это магическая мисссия")]
        public bool IsMagicTask;

        [Header("Тип задания")]
        public TaskType Type;

        [Header("Тип трассы")]
        public LocationTypes Track;

        [Header("Краткое описание/название")]
        public string Description = "Some Description";

        [Header("Иконка на карте")]
        public Sprite TaskIcon;

        [Header("Финальная картинка")]
        public Sprite FinalImage;

        [Header("Количество стадий")]
        public int[] StageCount;

        [Header("ID предмета основной коллекции / осколков кристаллов")]
        [CollectionItem(CollectionItemType.Major | CollectionItemType.Crystal)]
        public string MajorCollectionItem;

        [Header("ID предметов малой коллекции / целевых объектов для сбора")]
        [CollectionItem(CollectionItemType.Minor | CollectionItemType.Target)]
        public List<string> TargetCollectionItems;

        [Header("Количество девочек на задание")]
        public int GirlCount = 1;

        [SerializeField] TaskSettings.MinigameItemsWrapper _minigameItems;
        /// <summary>
        /// False when the wrapper is null or empty; check this before reading PreDefinedMinigames.
        /// </summary>
        public bool HasPreDefinedMinigames => _minigameItems != null && _minigameItems.Count > 0;
        /// <summary>
        /// Builds a new dictionary keyed by minigame object ID on every access. It throws if
        /// _minigameItems is null or if two items share an object ID.
        /// </summary>
        public Dictionary<string, MinigameTypes> PreDefinedMinigames => _minigameItems.ToDictionary(item => item.MinigameObjectID, item => item.MinigameType);

        [Header("Задание после которого разблокируется это задание")]
        public int TaskCountUnlock;

        [Header("Предустановленные девочки на задание")]
        public CharacterTypes[] Characters;

        [Header("Объект для погони")]
        public ChaseObject ChaseObject;

        [Header("Финальный объект на карте с триггером")]
        public VictoryWindowTrigger FinalObject;

        [Header("Иконка целевого объекта на баре прогресса уровня")]
        public Sprite TargetIcon;
    }
}
