// Stand-in for the Unity player's main loop (UnityEngine). Not a Unity API: the hook the start program
// (stubs/Player) and tests drive the stand-in engine with.
//   RegisterScene(name, build)  a scene for Application.LoadLevel; its index is the order of registration
//   Build(build)                builds objects into the current scene as the loader does: Awake/OnEnable after build returns
//   Frame() / Run(frames)       one frame / that many frames (Run stops early once Application.Quit was called).
//                               A frame: pending scene load, Start, FixedUpdate, Update, coroutines, Invoke, LateUpdate, OnGUI,
//                               end-of-frame coroutines, due Destroys (OnDisable, OnDestroy), OnApplicationQuit after Quit.
//   Reset()                     destroys every object, resets Time and FrameTime, scene name, quit flag, Input, clicks, PlayerPrefs cache, log callback
//   SetKey, SetMouseButton, SetMousePosition, SetTouchCount  input state; a key set down reads as Down until the next frame ends
//   ClickButton(text)           clicks the GUI.Button/GUILayout.Button of that text: it answers true in the next frame's OnGUI
//   Plain settable state (not reset): Screen.width/height/dpi, SystemInfo.*, Application.platform/internetReachability/systemLanguage,
//   PlayerLoop.DebugBuild (Debug.isDebugBuild), PlayerLoop.FrameTime (unscaled seconds a frame, 1/30).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        internal static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        internal static readonly List<ScriptableObject> s_ScriptableObjects = new List<ScriptableObject>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<Invocation> s_Invokes = new List<Invocation>();
        static readonly List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly List<KeyValuePair<string, Action>> s_Scenes = new List<KeyValuePair<string, Action>>();
        static readonly List<Component> s_PendingAwake = new List<Component>();
        static bool s_Building;
        static string s_LoadName;
        static bool s_LoadAdditive;
        static AsyncOperation s_LoadOperation;
        internal static bool s_QuitRequested;
        static bool s_QuitSent;

        public static bool DebugBuild;
        public static float FrameTime = 1f / 30f;

        class Invocation { public MonoBehaviour Owner; public string Name; public float Time; public float Rate; }

        public static void RegisterScene(string name, Action build) { s_Scenes.Add(new KeyValuePair<string, Action>(name, build)); }

        public static void Build(Action build)
        {
            bool outer = !s_Building;
            s_Building = true;
            try { build(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { if (outer) s_Building = false; }
            if (!outer) return;
            Component[] pending = s_PendingAwake.ToArray();
            s_PendingAwake.Clear();
            foreach (Component c in pending) if (!c.m_Destroyed && !c.m_Awoken && c.gameObject.activeInHierarchy) Awaken(c);
        }

        public static void Run(int frames)
        {
            for (int i = 0; i < frames && !s_QuitRequested; i++) Frame();
        }

        public static void Frame()
        {
            if (s_LoadName != null) LoadPending();
            Time.Advance(FrameTime);
            List<MonoBehaviour> live = Behaviours();
            foreach (MonoBehaviour b in live)
            {
                if (b.m_Started || !Runs(b)) continue;
                b.m_Started = true;
                IEnumerator routine = Messages.Call(b, "Start") as IEnumerator;
                if (routine != null) StartCoroutine(b, routine, null);
            }
            // FixedUpdate runs exactly once per frame here. Unity calls it zero or more times per
            // frame to keep to its fixed timestep.
            Call(live, "FixedUpdate");
            Call(live, "Update");
            StepCoroutines(false);
            foreach (Invocation inv in s_Invokes.ToArray())
            {
                if (inv.Owner.m_Destroyed) { s_Invokes.Remove(inv); continue; }
                if (Time.time < inv.Time || !s_Invokes.Contains(inv)) continue;
                if (inv.Rate > 0f) inv.Time += inv.Rate; else s_Invokes.Remove(inv);
                Messages.Call(inv.Owner, inv.Name);
            }
            Call(live, "LateUpdate");
            // OnGUI runs once per frame here, with no event types. Unity calls it at least twice
            // per frame, for layout and for repaint, and once more for each input event.
            Call(live, "OnGUI");
            GUI.s_Clicks.Clear();
            StepCoroutines(true);
            foreach (KeyValuePair<Object, float> d in s_DestroyQueue.ToArray())
                if (d.Value <= Time.time) { s_DestroyQueue.Remove(d); DestroyNow(d.Key); }
            if (s_QuitRequested && !s_QuitSent)
            {
                s_QuitSent = true;
                foreach (MonoBehaviour b in Behaviours()) Messages.Call(b, "OnApplicationQuit");
            }
            Input.EndFrame();
        }

        public static void Reset()
        {
            foreach (GameObject go in s_GameObjects.ToArray()) if (go.transform.m_Parent == null) DestroyNow(go);
            foreach (ScriptableObject so in s_ScriptableObjects.ToArray()) DestroyNow(so);
            s_GameObjects.Clear();
            s_ScriptableObjects.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_DestroyQueue.Clear();
            s_PendingAwake.Clear();
            s_LoadName = null;
            s_LoadOperation = null;
            s_QuitRequested = s_QuitSent = false;
            Time.Reset();
            FrameTime = 1f / 30f;
            Application.s_LoadedLevel = -1;
            Application.s_LoadedLevelName = "";
            Application.s_LogCallback = null;
            Input.Reset();
            GUI.s_Clicks.Clear();
            PlayerPrefs.s_Values = null;
            Resources.s_Cache.Clear();
        }

        public static void SetKey(KeyCode key, bool down) { Input.Set(key, down); }
        public static void SetMouseButton(int button, bool down) { Input.Set(KeyCode.Mouse0 + button, down); }
        public static void SetMousePosition(Vector3 position) { Input.s_MousePosition = position; }
        public static void SetTouchCount(int count) { Input.s_TouchCount = count; }
        public static void ClickButton(string text) { GUI.s_Clicks.Add(text); }

        static bool Runs(MonoBehaviour b) { return !b.m_Destroyed && b.m_Enabled && b.m_Awoken && b.gameObject.activeInHierarchy; }

        static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in s_GameObjects.ToArray())
                if (!go.m_Destroyed && go.activeInHierarchy)
                    foreach (Component c in go.m_Components) { MonoBehaviour b = c as MonoBehaviour; if (b != null && b.m_Awoken) list.Add(b); }
            return list;
        }

        static void Call(List<MonoBehaviour> live, string message)
        {
            foreach (MonoBehaviour b in live) if (b.m_Started && Runs(b)) Messages.Call(b, message);
        }

        // ---- object life ----

        internal static void Added(Component c)
        {
            if (c.gameObject.m_IsAsset || !c.gameObject.activeInHierarchy) return;
            if (s_Building) s_PendingAwake.Add(c); else Awaken(c);
        }

        static void Awaken(Component c)
        {
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                Messages.Call(c, "Awake");
            }
            Behaviour b = c as Behaviour;
            if (b != null && b.m_Enabled && !c.m_Destroyed && c.gameObject.activeInHierarchy) Messages.Call(c, "OnEnable");
        }

        static List<Component> ActiveComponents(GameObject go, List<Component> list)
        {
            if (!go.m_ActiveSelf) return list;
            list.AddRange(go.m_Components);
            foreach (Transform child in go.transform.m_Children) ActiveComponents(child.gameObject, list);
            return list;
        }

        // go (its parent being active) has just become active.
        internal static void Activate(GameObject go)
        {
            if (go.m_IsAsset) return;
            foreach (Component c in ActiveComponents(go, new List<Component>()))
            {
                if (c.m_Destroyed || !c.gameObject.activeInHierarchy) continue;
                if (s_Building && !c.m_Awoken) s_PendingAwake.Add(c); else Awaken(c);
            }
        }

        // go (active in hierarchy) is about to become inactive.
        internal static void Deactivate(GameObject go)
        {
            if (go.m_IsAsset) return;
            foreach (Component c in ActiveComponents(go, new List<Component>()))
            {
                Behaviour b = c as Behaviour;
                if (b != null && b.m_Awoken && b.m_Enabled && !b.m_Destroyed) Messages.Call(b, "OnDisable");
                if (c is MonoBehaviour) StopCoroutines((MonoBehaviour)c, null);
            }
        }

        internal static void QueueDestroy(Object obj, float delay) { s_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay)); }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            GameObject go = obj as GameObject;
            Component comp = obj as Component;
            if (go != null)
            {
                if (go.activeInHierarchy) Deactivate(go);
                DestroyTree(go);
                Transform t = go.transform;
                if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
            }
            else if (comp is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (comp != null)
            {
                Behaviour b = comp as Behaviour;
                if (b != null && b.m_Awoken && b.m_Enabled && comp.gameObject.activeInHierarchy) Messages.Call(b, "OnDisable");
                if (comp.m_Awoken) Messages.Call(comp, "OnDestroy");
                comp.m_Destroyed = true;
                comp.gameObject.m_Components.Remove(comp);
                if (comp is MonoBehaviour) { StopCoroutines((MonoBehaviour)comp, null); CancelInvoke((MonoBehaviour)comp, null); }
            }
            else
            {
                ScriptableObject so = obj as ScriptableObject;
                if (so != null)
                {
                    Messages.Call(so, "OnDisable");
                    Messages.Call(so, "OnDestroy");
                    s_ScriptableObjects.Remove(so);
                }
                obj.m_Destroyed = true;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.m_Components)
            {
                if (c.m_Awoken) Messages.Call(c, "OnDestroy");
                MonoBehaviour b = c as MonoBehaviour;
                if (b != null) { StopCoroutines(b, null); CancelInvoke(b, null); }
            }
            foreach (Transform child in go.transform.m_Children.ToArray()) DestroyTree(child.gameObject);
            foreach (Component c in go.m_Components) c.m_Destroyed = true;
            go.m_Destroyed = true;
            s_GameObjects.Remove(go);
        }

        // ---- coroutines and Invoke ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(owner, routine, methodName);
            c.Step();
            if (!c.m_Done) s_Coroutines.Add(c);
            return c;
        }

        static void StepCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (!c.m_Done && (c.m_Owner.m_Destroyed || !c.m_Owner.gameObject.activeInHierarchy)) c.m_Done = true;
                if (!c.m_Done && c.Ready(endOfFrame)) c.Step();
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        // Stops the owner's coroutines started with that method name or routine (all of them for null).
        internal static void StopCoroutines(MonoBehaviour owner, object which)
        {
            foreach (Coroutine c in s_Coroutines)
                if (c.m_Owner == (object)owner && (which == null || which.Equals(c.m_MethodName) || which == c.m_Routine)) c.m_Done = true;
        }

        internal static void AddInvoke(MonoBehaviour owner, string name, float time, float rate)
        {
            s_Invokes.Add(new Invocation { Owner = owner, Name = name, Time = Time.time + time, Rate = rate });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string name)
        {
            s_Invokes.RemoveAll(i => i.Owner == (object)owner && (name == null || i.Name == name));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string name)
        {
            return s_Invokes.Exists(i => i.Owner == (object)owner && (name == null || i.Name == name));
        }

        // ---- scenes ----

        internal static int SceneIndex(string name) { return s_Scenes.FindIndex(s => s.Key == name); }
        internal static string SceneName(int index) { return index >= 0 && index < s_Scenes.Count ? s_Scenes[index].Key : null; }

        internal static AsyncOperation RequestLoad(string name, bool additive)
        {
            if (name == null || SceneIndex(name) < 0)
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            s_LoadName = name;
            s_LoadAdditive = additive;
            return s_LoadOperation = new AsyncOperation();
        }

        internal static bool IsLoading { get { return s_LoadName != null; } }

        static void LoadPending()
        {
            string name = s_LoadName;
            AsyncOperation op = s_LoadOperation;
            bool additive = s_LoadAdditive;
            s_LoadName = null;
            s_LoadOperation = null;
            if (!additive)
            {
                foreach (GameObject go in s_GameObjects.ToArray())
                    if (!go.m_Destroyed && go.transform.m_Parent == null && !go.m_DontDestroyOnLoad) DestroyNow(go);
                foreach (KeyValuePair<Object, float> d in s_DestroyQueue.ToArray()) if (d.Key.m_Destroyed) s_DestroyQueue.Remove(d);
                Application.s_LoadedLevel = SceneIndex(name);
                Application.s_LoadedLevelName = name;
                Time.timeSinceLevelLoad = 0f;
            }
            Build(s_Scenes[SceneIndex(name)].Value);
            // The load finishes in one step, on the frame after the request, with no progress in
            // between. A real asynchronous load in Unity can span several frames.
            op.m_Done = true;
        }
    }
}
