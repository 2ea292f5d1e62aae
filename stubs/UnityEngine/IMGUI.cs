/*
 * Stand-in for the Unity engine's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUISkin). Nothing
 * is drawn: each OnGUI pass records the labels of the buttons drawn, and the host can press one by
 * its label, which makes that button return true in the pass.
 */
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GUIStyle
    {
        internal GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            fontSize = other.fontSize;
        }

        public int fontSize { get; set; }
    }

    public sealed class GUISkin : Object
    {
        readonly GUIStyle m_Button = new GUIStyle();

        public GUIStyle button { get { return m_Button; } }
    }

    public static class GUI
    {
        /// <summary>The labels of the buttons drawn in the last OnGUI pass.</summary>
        internal static readonly List<string> s_Buttons = new List<string>();
        static string s_Press;
        static bool s_Pressed;

        static GUI()
        {
            Host.Resetting += () =>
            {
                s_Buttons.Clear();
                skin = new GUISkin();
                depth = 0;
            };
        }

        public static GUISkin skin { get; set; } = new GUISkin();
        public static Color color { get; set; } = Color.white;
        public static int depth { get; set; }

        public static void DrawTexture(Rect position, Texture image) { }

        /// <summary>Runs one OnGUI pass with the button of this label (if any) pressed; true if it was drawn.</summary>
        internal static bool Pass(string press)
        {
            s_Buttons.Clear();
            color = Color.white;
            s_Press = press;
            s_Pressed = false;
            try
            {
                Host.Call("OnGUI");
            }
            finally
            {
                s_Press = null;
            }
            return s_Pressed;
        }

        internal static bool Button(string text)
        {
            s_Buttons.Add(text);
            if (s_Pressed || s_Press == null || text != s_Press)
            {
                return false;
            }
            s_Pressed = true;
            return true;
        }
    }

    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static void BeginVertical() { }
        public static void EndVertical() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition) { return scrollPosition; }
        public static void EndScrollView() { }
        public static bool Button(string text, GUIStyle style) { return GUI.Button(text); }
    }
}
