/*
 * Test-run console page for choosing a character, a track and a magic-task flag, then starting a
 * test through the console. Each choice reads the console's current TestTask and calls SetTestTask
 * with the new value and the other two unchanged, so the three choices stay independent. The
 * chosen character and track are drawn as labels and every other option as a button.
 */
using System;

using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.LocationManagement;

using UnityEngine;

namespace DRARITEC.PatrolQuest.Utility.DeveloperConsole
{
    public static class DeveloperConsoleTestRun
    {
        [DeveloperConsolePage]
        private static void TestRun(DeveloperConsole console)
        {
            GUILayout.BeginVertical();

            GUILayout.BeginHorizontal();
            console.DrawLabel("Select Girl");
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            Array characterTypes = Enum.GetValues(typeof(CharacterTypes));
            // Enum.GetValues gives every CharacterTypes member; Default and fairy-type characters
            // get no button.
            foreach (object type in characterTypes)
            {
                CharacterTypes characterType = (CharacterTypes)type;
                if (characterType != CharacterTypes.Default && !characterType.IsFairyTypeCharacter())
                {
                    DrawSelectCharaster(console, (CharacterTypes)type);
                }
            }
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            console.DrawLabel("Select Track");
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            Array trackTypes = Enum.GetValues(typeof(LocationTypes));
            // Unlike the character row, this row is not filtered, so each LocationTypes member
            // gets a button.
            foreach (object type in trackTypes)
            {
                DrawSelectTrask(console, (LocationTypes)type);
            }

            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            console.DrawLabel("Select Magic task");
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();

            DrawIsMagicTask(console);

            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();

            if (console.DrawButton("Start Test"))
            {
                console.StartTest();
            }

            GUILayout.EndHorizontal();

            GUILayout.EndVertical();
        }

        private static void DrawSelectCharaster(DeveloperConsole console, CharacterTypes type)
        {
            // Only Characters[0] is compared here and passed back to SetTestTask, so Characters
            // must have at least one element or this index throws.
            bool isSelected = console.TestTask.Characters[0] == type;
            if (isSelected)
            {
                console.DrawLabel(type.ToString());
            }
            else
            {
                if (console.DrawButton(type.ToString()))
                {
                    console.SetTestTask(type, console.TestTask.Track, console.TestTask.IsMagicTask);
                }
            }
        }

        private static void DrawSelectTrask(DeveloperConsole console, LocationTypes type)
        {
            bool isEqual = console.TestTask.Track == type;
            if (isEqual)
            {
                console.DrawLabel(type.ToString());
            }
            else
            {
                if (console.DrawButton(type.ToString()))
                {
                    console.SetTestTask(console.TestTask.Characters[0], type, console.TestTask.IsMagicTask);
                }
            }
        }

        private static void DrawIsMagicTask(DeveloperConsole console)
        {
            // The caption shows the current flag value, and a click sends the opposite value with
            // the character and track unchanged.
            if (console.TestTask.IsMagicTask)
            {
                if (console.DrawButton("True"))
                {
                    console.SetTestTask(console.TestTask.Characters[0], console.TestTask.Track, false);
                }
            }
            else
            {
                if (console.DrawButton("false"))
                {
                    console.SetTestTask(console.TestTask.Characters[0], console.TestTask.Track, true);
                }
            }
        }
    }
}
