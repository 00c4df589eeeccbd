// Stand-in for Unity's Input (UnityEngine): answers from state the tests or the start set through PlayerLoop.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_WasDown = new HashSet<KeyCode>();
        internal static Vector3 s_MousePosition;
        internal static int s_TouchCount;

        public static Vector3 mousePosition { get { return s_MousePosition; } }
        public static int touchCount { get { return s_TouchCount; } }
        public static bool GetKey(KeyCode key) { return s_Down.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key) && !s_WasDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !s_Down.Contains(key) && s_WasDown.Contains(key); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

        internal static void Set(KeyCode key, bool down) { if (down) s_Down.Add(key); else s_Down.Remove(key); }
        internal static void EndFrame() { s_WasDown.Clear(); s_WasDown.UnionWith(s_Down); }
        internal static void Reset() { s_Down.Clear(); s_WasDown.Clear(); s_MousePosition = Vector3.zero; s_TouchCount = 0; }
    }

    /// <summary>
    /// Holds only eight of Unity's key codes, and their numbers differ from Unity's, where Space is
    /// 32 and Mouse0 is 323, so int casts don't match the engine.
    /// </summary>
    public enum KeyCode { None, Space, Escape, X, Z, Mouse0, Mouse1, Mouse2 }
}
