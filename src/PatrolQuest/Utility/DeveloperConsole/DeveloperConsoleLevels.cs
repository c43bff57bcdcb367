/*
 * Builds the level-select console page: a grid with a button for each configured task, then a row
 * of boss-battle shortcuts. A click converts the task's settings to a TaskTemplate and passes it
 * to the console as the selected task; the task matching the selected LevelID is drawn as a plain
 * label instead.
 */
using System.Collections.Generic;
using System.Linq;

using DRARITEC.PatrolQuest.Assets.Scripts.Managers.LocationManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;

using UnityEngine;

namespace DRARITEC.PatrolQuest.Utility.DeveloperConsole
{
    public static class DeveloperConsoleLevels
    {
        /// <summary>
        /// Boss button captions keyed by track; a boss task whose Track is not a key here makes the
        /// lookup in DrawBossTasks throw KeyNotFoundException.
        /// </summary>
        public static Dictionary<LocationTypes, string> BossName = new Dictionary<LocationTypes, string>()
        {
            { LocationTypes.Toska, "Тоска" },
            { LocationTypes.Mouse, "Мыши" },
            { LocationTypes.Pierrots, "Арлекины" },
            { LocationTypes.Tolik, "Толик" },
            { LocationTypes.Karabas, "Карабас" },
            { LocationTypes.Vizir, "Визирь" },
        };

        [DeveloperConsolePage]
        private static void Levels(DeveloperConsole console)
        {
            GUILayout.BeginVertical();

            int maxInRow = 5;
            int maxChunkLength = console.Tasks.Length;
            // chunkLength is tasks per row, chosen so at most five rows hold tasks: 23 tasks give
            // ceil(23 / 5) = 5, so rows of 5, 5, 5, 5 and 3; 100 tasks give 20 per row. The
            // ten-row range leaves the extra rows empty, and with no tasks chunkLength is 0 and
            // every row is empty.
            int chunkLength = (int)System.Math.Ceiling((double)maxChunkLength / maxInRow);
            IEnumerable<IEnumerable<TaskSettingsContainer>> taskPage =
                Enumerable.Range(0, 10).Select(i => console.Tasks.Skip(i * chunkLength).Take(chunkLength));

            foreach (IEnumerable<TaskSettingsContainer> taskPageRow in taskPage)
            {
                GUILayout.BeginHorizontal();

                foreach (TaskSettingsContainer task in taskPageRow)
                {
                    DrawTasks(console, task);
                }

                GUILayout.EndHorizontal();
            }

            GUILayout.EndVertical();

            GUILayout.BeginHorizontal();

            DrawBossTasks(console, console.Tasks);

            GUILayout.EndHorizontal();
        }

        private static void DrawBossTasks(DeveloperConsole console, TaskSettingsContainer[] tasks)
        {
            IEnumerable<TaskSettingsContainer> bossTasks = tasks.Where(task => task.ConvertToTaskTemplate().Type == TaskType.BossBattle);

            foreach (TaskSettingsContainer task in bossTasks)
            {
                TaskTemplate taskTemplate = task.ConvertToTaskTemplate();
                // Every boss template is given a new three-element StageCount, all zeros, on each
                // GUI pass, whether or not its button is clicked.
                taskTemplate.StageCount = new int[3];
                if (console.DrawButton(task.LevelID + " - " + BossName[task.Track]))
                {
                    SelectTask(console, taskTemplate);
                }
            }
        }

        private static void DrawTasks(DeveloperConsole console, TaskSettingsContainer task)
        {
            TaskSettingsContainer currentTask = task;
            // Bracketed parts become lines, so "[a] [b]" turns into "a\nb".
            string description = currentTask.Description.Replace("] [", "\n").TrimStart('[').TrimEnd(']');
            if (console.SelectedTask != null && console.SelectedTask.LevelID == currentTask.LevelID)
            {
                console.DrawLabel(task.LevelID + " - " + description);
            }
            else
            {
                if (console.DrawButton(task.LevelID + " - " + description))
                {
                    SelectTask(console, currentTask.ConvertToTaskTemplate());
                }
            }
        }

        private static void SelectTask(DeveloperConsole console, TaskTemplate currentTask)
        {
            console.SetSelectedTask(currentTask);
        }
    }
}
