/*
 * Draws the developer console's debug page as one row of buttons: three raise a stack overflow, a
 * null-reference exception or out-of-memory on purpose, and the rest toggle the FPS counter and
 * auto-clicker overlays. Each toggle reads its singleton's Visible flag on every GUI pass, so only
 * the button that flips the present state is shown.
 */
using System.Collections.Generic;

using UnityEngine;

namespace DRARITEC.PatrolQuest.Utility.DeveloperConsole
{
    public static class DeveloperConsoleDebug
    {
        /// <summary>
        /// Every Begin call below has its End call later in this method, because GUILayout needs
        /// each group opened in a pass to be closed in the same pass.
        /// </summary>
        [DeveloperConsolePage]
        private static void Debug(DeveloperConsole console)
        {
            GUILayout.BeginVertical();

            GUILayout.BeginHorizontal();

            if (console.DrawButton("Stack Overflow"))
            {
                StackOverflow(default(int));
            }

            if (console.DrawButton("Null Reference"))
            {
                NullReference();
            }

            if (console.DrawButton("OutOfMemory"))
            {
                OutOfMemory();
            }

            DrawFpsButton(console);
            DrawAutoCliskerButton(console);

            GUILayout.EndHorizontal();

            GUILayout.EndVertical();
        }

        private static void DrawFpsButton(DeveloperConsole console)
        {
            if (!DeveloperFpsCounter.Instance.Visible)
            {
                if (console.DrawButton("Show Fps"))
                {
                    DeveloperFpsCounter.Instance.Visible = true;
                }
            }
            else
            {
                if (console.DrawButton("Hide Fps"))
                {
                    DeveloperFpsCounter.Instance.Visible = false;
                }
            }
        }

        private static void DrawAutoCliskerButton(DeveloperConsole console)
        {
            if (!DeveloperAutoClicker.Instance.Visible)
            {
                if (console.DrawButton("Show AutoClicker"))
                {
                    DeveloperAutoClicker.Instance.Visible = true;
                }
            }
            else
            {
                if (console.DrawButton("Hide AutoClicker"))
                {
                    DeveloperAutoClicker.Instance.Visible = false;
                }
            }

            // Unlike the toggle above, this one click always makes the auto-clicker visible,
            // activates it and hides the console.
            if (console.DrawButton("Show&Activate AutoClicker"))
            {
                DeveloperAutoClicker.Instance.Visible = true;
                DeveloperAutoClicker.Instance.SetActive(true);
                console.Visible = false;
            }
        }

        /// <summary>
        /// Recurses with no base case, so the call stack is used up.
        /// </summary>
        private static bool StackOverflow(int value)
        {
            return StackOverflow(value++);
        }

        private static int NullReference()
        {
            string value = null;
            return value.Length;
        }

        private static void OutOfMemory()
        {
            // Each 4 MiB buffer (1024 * 1024 * 4 bytes) stays reachable through this list, so the
            // collector cannot reclaim any of them and the loop runs until an allocation fails.
            List<byte[]> memoryLeak = new List<byte[]>();

            while (true)
            {
                byte[] buffer = new byte[1024 * 1024 * 4];
                memoryLeak.Add(buffer);
            }
        }
    }
}
