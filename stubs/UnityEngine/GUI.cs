// Stand-in for Unity (UnityEngine IMGUI): GUI, GUILayout and styles keep their settings and draw nothing; the texts of the last pass are kept and a button is pressed when a test clicks its text.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FontStyle
    {
        Normal,
        Bold,
        Italic,
        BoldAndItalic
    }

    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }

    public enum ScaleMode
    {
        StretchToFill,
        ScaleAndCrop,
        ScaleToFit
    }

    public enum EventType
    {
        Repaint = 7,
        Layout = 8
    }

    public class Event
    {
        /// <summary>
        /// This is always a Repaint event in the stub, whereas in Unity the type of Event.current
        /// changes between the Layout, Repaint and input events of each OnGUI pass.
        /// </summary>
        public static Event current { get; } = new Event { type = EventType.Repaint };
        public EventType type { get; set; }
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public class GUIStyle
    {
        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            normal = new GUIStyleState { textColor = other.normal.textColor };
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            alignment = other.alignment;
            wordWrap = other.wordWrap;
            fixedWidth = other.fixedWidth;
            fixedHeight = other.fixedHeight;
        }

        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public bool wordWrap { get; set; }
        public float fixedWidth { get; set; }
        public float fixedHeight { get; set; }
    }

    public class GUISkin
    {
        public GUIStyle label { get; set; } = new GUIStyle();
        public GUIStyle button { get; set; } = new GUIStyle();
        public GUIStyle scrollView { get; set; } = new GUIStyle();
        public GUIStyle horizontalScrollbar { get; set; } = new GUIStyle();
        public GUIStyle horizontalScrollbarThumb { get; set; } = new GUIStyle();
        public GUIStyle verticalScrollbar { get; set; } = new GUIStyle();
        public GUIStyle verticalScrollbarThumb { get; set; } = new GUIStyle();
    }

    public sealed class GUILayoutOption
    {
    }

    public class GUI
    {
        public static GUISkin skin { get; set; } = new GUISkin();
        public static Color color { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        // The host's side: the labels and buttons of the last OnGUI pass, and the button text a test clicks in the next one.
        public static List<string> Drawn { get; } = new List<string>();

        public static string Click { get; set; }

        // How many buttons of the clicked text to pass over first (another row's button of the same text).
        public static int ClickSkip { get; set; }

        /// <summary>
        /// A click fires once. With ClickSkip 1, the first button of that text drops ClickSkip to 0
        /// and returns false. The next one returns true and clears both.
        /// </summary>
        internal static bool Draw(string text, bool button)
        {
            Drawn.Add(text);
            if (!button || text != Click || ClickSkip-- > 0)
            {
                return false;
            }
            Click = null;
            ClickSkip = 0;
            return true;
        }

        public static void DrawTexture(Rect position, Texture image)
        {
        }

        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode)
        {
        }

        public static bool Button(Rect position, string text) => Draw(text, true);

        public static void Label(Rect position, string text, GUIStyle style) => Draw(text, false);
    }

    public class GUILayout
    {
        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
        }

        public static void EndHorizontal()
        {
        }

        public static void BeginVertical(params GUILayoutOption[] options)
        {
        }

        public static void EndVertical()
        {
        }

        public static void Space(float pixels)
        {
        }

        public static void FlexibleSpace()
        {
        }

        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.Draw(text, true);

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.Draw(text, false);

        /// <summary>
        /// Returns the position it is given, where Unity returns it moved by the user's scrolling.
        /// </summary>
        public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style, params GUILayoutOption[] options) => scrollPosition;

        public static void EndScrollView()
        {
        }

        public static GUILayoutOption Width(float width) => new GUILayoutOption();
        public static GUILayoutOption Height(float height) => new GUILayoutOption();
        public static GUILayoutOption MinWidth(float minWidth) => new GUILayoutOption();
        public static GUILayoutOption MinHeight(float minHeight) => new GUILayoutOption();
    }

    public class GUILayoutUtility
    {
        /// <summary>
        /// Gives a fixed 1 by 1 rect at the origin, where Unity gives the rect of the last layout
        /// element.
        /// </summary>
        public static Rect GetLastRect() => new Rect(0f, 0f, 1f, 1f);
    }
}
