// Stand-in for Unity's immediate-mode GUI and Gizmos (UnityEngine), written from the game's calls: nothing is
// drawn; a button answers true in the frame in which it was clicked (PlayerLoop.ClickButton names it by its text).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        internal static readonly List<string> s_Clicks = new List<string>();

        public static bool Button(Rect position, string text) { return Clicked(text); }

        // A click goes to the first button of its text drawn in that frame, as Unity's button uses the event.
        internal static bool Clicked(string text) { return s_Clicks.Remove(text); }
    }

    public static class GUILayout
    {
        public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Clicked(text); }
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
    }

    public sealed class GUILayoutOption { }

    public sealed class GUISkin : ScriptableObject { }

    public class GUIText : Behaviour
    {
        public string text { get; set; } = "";
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
    }
}
