// Stand-in for Unity's GameObject (UnityEngine), written from the game's calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_IsAsset;
        Transform m_Transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, bool withTransform)
        {
            this.name = name;
            PlayerLoop.s_GameObjects.Add(this);
            if (withTransform) AttachComponent(m_Transform = new Transform());
        }

        public Transform transform { get { return m_Transform ?? (m_Transform = (Transform)m_Components[0]); } }
        public GameObject gameObject { get { return this; } }
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public bool isStatic { get; set; }
        public bool CompareTag(string tag) { return this.tag == tag; }

        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.m_Parent) if (!t.gameObject.m_ActiveSelf) return false;
                return true;
            }
        }
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool parentActive = transform.m_Parent == null || transform.m_Parent.gameObject.activeInHierarchy;
            if (!value && parentActive) PlayerLoop.Deactivate(this);
            m_ActiveSelf = value;
            if (value && parentActive) PlayerLoop.Activate(this);
        }

        internal void AttachComponent(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Required) == null) AddComponent(r.m_Required);
            Component c = (Component)Activator.CreateInstance(type, true);
            AttachComponent(c);
            PlayerLoop.Added(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components) if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (Component c in m_Components) if (c.GetType().Name == type && !c.m_Destroyed) return c;
            return null;
        }
        public T[] GetComponents<T>() { return Collect<T>(false, false, true); }
        public Component[] GetComponents(Type type) { return Collect<Component>(false, false, true, type); }
        public T GetComponentInChildren<T>() { T[] all = Collect<T>(true, false, false); return all.Length > 0 ? all[0] : default(T); }
        public T[] GetComponentsInChildren<T>() { return Collect<T>(true, false, true); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return Collect<T>(true, false, includeInactive); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return Collect<Component>(true, false, includeInactive, type); }
        public T GetComponentInParent<T>() { T[] all = Collect<T>(false, true, false); return all.Length > 0 ? all[0] : default(T); }
        public T[] GetComponentsInParent<T>(bool includeInactive) { return Collect<T>(false, true, includeInactive); }

        T[] Collect<T>(bool children, bool parents, bool includeInactive, Type type = null)
        {
            List<T> found = new List<T>();
            Collect(this, type ?? typeof(T), children, parents, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, Type type, bool children, bool parents, bool includeInactive, List<T> found)
        {
            if (includeInactive || go.activeInHierarchy)
                foreach (Component c in go.m_Components) if (type.IsInstanceOfType(c) && !c.m_Destroyed) found.Add((T)(object)c);
            if (children) foreach (Transform child in go.transform.m_Children) Collect(child.gameObject, type, true, false, includeInactive, found);
            if (parents && go.transform.m_Parent != null) Collect(go.transform.m_Parent.gameObject, type, false, true, includeInactive, found);
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Messages.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            for (Transform t = transform; t != null; t = t.m_Parent) received |= Messages.Send(t.gameObject, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            if (!Broadcast(this, methodName, parameter) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        static bool Broadcast(GameObject go, string methodName, object parameter)
        {
            if (!go.activeInHierarchy) return false;
            bool received = Messages.Send(go, methodName, parameter);
            foreach (Transform child in go.transform.m_Children.ToArray()) received |= Broadcast(child.gameObject, methodName, parameter);
            return received;
        }

        public static GameObject Find(string name)
        {
            if (name.IndexOf('/') < 0)
            {
                foreach (GameObject go in PlayerLoop.s_GameObjects) if (!go.m_Destroyed && go.activeInHierarchy && go.name == name) return go;
                return null;
            }
            string path = name.TrimStart('/');
            int slash = path.IndexOf('/');
            string rootName = slash < 0 ? path : path.Substring(0, slash);
            foreach (GameObject go in PlayerLoop.s_GameObjects)
            {
                if (go.m_Destroyed || go.transform.m_Parent != null || go.name != rootName) continue;
                Transform found = slash < 0 ? go.transform : go.transform.Find(path.Substring(slash + 1));
                if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
            }
            return null;
        }

        /// <summary>
        /// Any tag is accepted here, and one that is not defined gives null, unlike Unity, which
        /// throws for a tag missing from its tag list.
        /// </summary>
        public static GameObject FindWithTag(string tag)
        {
            foreach (GameObject go in PlayerLoop.s_GameObjects) if (!go.m_Destroyed && go.activeInHierarchy && go.tag == tag) return go;
            return null;
        }
        public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
    }
}
