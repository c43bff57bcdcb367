// Stand-in for Unity (UnityEngine): Input state that the tests set (keys, mouse, touches); down/up last one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        M = 109,
        Mouse0 = 323
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public Vector2 position { get; set; }

        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        private static Touch[] touches = new Touch[0];

        public static Vector3 mousePosition { get; set; }

        public static int touchCount => touches.Length;

        public static Touch GetTouch(int index) => touches[index];

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        public static bool GetKeyUp(KeyCode key) => up.Contains(key);

        public static bool GetMouseButton(int button) => held.Contains(KeyCode.Mouse0 + button);

        public static bool GetMouseButtonDown(int button) => down.Contains(KeyCode.Mouse0 + button);

        public static bool GetMouseButtonUp(int button) => up.Contains(KeyCode.Mouse0 + button);

        /// <summary>
        /// Unlike Unity's Input, which reads devices, tests set the state here. A key set down
        /// reports GetKeyDown until EndFrame clears it.
        /// </summary>
        public static void SetKeyDown(KeyCode key)
        {
            held.Add(key);
            down.Add(key);
        }

        public static void SetKeyUp(KeyCode key)
        {
            held.Remove(key);
            up.Add(key);
        }

        public static void SetMouse(Vector3 position, bool pressed)
        {
            mousePosition = position;
            // Only a change of pressed state sets down or up, so repeating a held press does not
            // raise GetMouseButtonDown again.
            if (pressed != held.Contains(KeyCode.Mouse0))
            {
                if (pressed)
                {
                    SetKeyDown(KeyCode.Mouse0);
                }
                else
                {
                    SetKeyUp(KeyCode.Mouse0);
                }
            }
        }

        public static void SetTouches(params Touch[] current)
        {
            touches = current;
        }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            held.Clear();
            touches = new Touch[0];
            mousePosition = Vector3.zero;
        }
    }
}
