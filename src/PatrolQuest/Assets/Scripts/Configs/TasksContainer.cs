/*
 * Holds the game's task templates and a second list of task settings containers, both edited in
 * the inspector. Three context-menu commands change the templates in place: they number them in
 * list order, force a single stage, or convert each template into settings assets plus one
 * container entry. The Tasks and TaskSettingsContainers properties build new arrays from the
 * wrapped lists on each access.
 */
using System;
using System.Linq;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;
using DRARITEC.PatrolQuest.Assets.Scripts.Utilities;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Configs
{
    [CreateAssetMenu(fileName = "TasksContainer.asset", menuName = "DRARITEC/PatrolQuest/TasksContainer")]
    public sealed class TasksContainer : ScriptableObject
    {
        [Serializable]
        class TasksTemplatesWrapper : AbstractListWrapper<TaskTemplate> { }

        [Header("Список всех заданий")]
        [SerializeField] TasksTemplatesWrapper _tasks;
        public TaskTemplate[] Tasks => _tasks.ToArray();

        [Serializable]
        class TaskSettingsContainersWrapper : AbstractListWrapper<TaskSettingsContainer> { }

        [Offset(20f)]
        [Header("Список всех ассетов с настройками заданий")]
        [ItemHeader("Задание: {0} ({1})", "_levelID", "_description")]
        [BackgroundColor("#ffff7a")]
        [SerializeField] TaskSettingsContainersWrapper _taskSettingsContainers;
        public TaskSettingsContainer[] TaskSettingsContainers => _taskSettingsContainers.ToArray();

        [ContextMenu("Auto-set Level ID Values")]
        void AutoSetLevelIDValues()
        {
            if (_tasks == null)
                return;

            for (var i = 0; i < _tasks.Count; i++)
            {
                // Numbers follow list position from 1, so the third entry (i = 2) gets LevelID 3.
                _tasks[i].LevelID = i + 1;
            }
        }

        [ContextMenu("Single Minigame For All Tasks")]
        void SingleMinigameForAllTasks()
        {
            // Assumes each StageCount array has at least three slots; the first is set to 1 and
            // the next two to 0.
            foreach (var task in _tasks)
            {
                task.StageCount[0] = 1;
                task.StageCount[1] = 0;
                task.StageCount[2] = 0;
            }
        }

        [ContextMenu("Convert To TaskSettings Assets")]
        void ConvertToTaskSettingsAssets()
        {
            // Replaces any existing container list, so each run rebuilds it from scratch with one
            // entry per template, in template order.
            _taskSettingsContainers = new TaskSettingsContainersWrapper();

            foreach (var taskTemplate in _tasks)
            {
                const string DESCRIPTION_FORMAT = "[{0}] [{1}] [{2}]";
                var trackTypeName = taskTemplate.IsMagicTask ? "Magic" : "Simple";
                // Overwrites the template's own description with the track and type enum names,
                // then "Magic" or "Simple", each in square brackets.
                taskTemplate.Description = string.Format(DESCRIPTION_FORMAT, taskTemplate.Track, taskTemplate.Type, trackTypeName);

                TaskSettings.CreateTaskSettingsFromTemplate(taskTemplate, true);

                var taskSettingsContainer = new TaskSettingsContainer();
                // The new container gets the template's values through CopyMatchedFields, and then
                // it is appended to the rebuilt list.
                TaskSettings.CopyMatchedFields(taskSettingsContainer, taskTemplate);

                _taskSettingsContainers.Add(taskSettingsContainer);
            }
        }
    }
}
