/*
 * Maps a screen position to an edge zone, a band one quarter of the screen height deep on a side
 * and centred on that side's midpoint, or to None.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.PatrolQuest.Utility.DeveloperConsole
{
    public static class DeveloperConsoleUtility
    {
        public static Side GetSide(Vector3 position)
        {
            // At 1920 x 1080, offset is 270: Left needs x < 270 and 405 < y < 675, Right needs x >
            // 1650, Down needs y < 270 and 825 < x < 1095, and Up needs y > 810 in that same x
            // range.
            int offset = Screen.height / 4;
            // Because the tests form an else-if chain, a point with x < offset but y outside the
            // band returns None without testing Down or Up, so every corner gives None.
            if (position.x < offset)
            {
                if (position.y > Screen.height / 2 - offset / 2 && position.y < Screen.height / 2 + offset / 2)
                {
                    return Side.Left;
                }
            }
            else if (position.x > Screen.width - offset)
            {
                if (position.y > Screen.height / 2 - offset / 2 && position.y < Screen.height / 2 + offset / 2)
                {
                    return Side.Right;
                }
            }
            else if (position.y < offset)
            {
                if (position.x > Screen.width / 2 - offset / 2 && position.x < Screen.width / 2 + offset / 2)
                {
                    return Side.Down;
                }
            }
            else
            {
                if (position.y > Screen.height - offset && position.x > Screen.width / 2 - offset / 2 && position.x < Screen.width / 2 + offset / 2)
                {
                    return Side.Up;
                }
            }

            return Side.None;
        }

        public enum Side
        {
            None,
            Up,
            Down,
            Left,
            Right
        }
    }
}
