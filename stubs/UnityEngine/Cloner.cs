// Stand-in for Unity's object copying behind Object.Instantiate (UnityEngine): a GameObject is copied with its
// children and components; the copies' serialized fields get the originals' values, references inside the
// copied hierarchy pointing at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Instantiate(Object original)
        {
            Component comp = original as Component;
            GameObject go = comp != null ? comp.gameObject : original as GameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            if (go == null)
            {
                Object copy = IsOwn(original.GetType()) ? original.CloneObject() : (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = copy;
                if (!IsOwn(original.GetType())) CopyFields(original, copy, map, 0);
                return copy;
            }
            GameObject root = CopyTree(go, null, map);
            foreach (KeyValuePair<Object, Object> kv in map)
                if (kv.Value is Component && !IsOwn(kv.Value.GetType())) CopyFields(kv.Key, kv.Value, map, 0);
            if (root.m_ActiveSelf) PlayerLoop.Activate(root);
            return map[original];
        }

        static bool IsOwn(Type t) { return t.Assembly == typeof(Object).Assembly; }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            // Every copy keeps its source's name; Unity adds "(Clone)" to the name of the copied
            // root.
            GameObject copy = new GameObject(src.name, false) { layer = src.layer, tag = src.tag, m_ActiveSelf = src.m_ActiveSelf };
            map[src] = copy;
            foreach (Component c in src.m_Components)
            {
                Component cc = IsOwn(c.GetType()) ? (Component)c.CloneObject() : (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour) ((Behaviour)cc).m_Enabled = ((Behaviour)c).m_Enabled;
                copy.AttachComponent(cc);
                map[c] = cc;
            }
            Transform t = copy.transform;
            t.m_Children = new List<Transform>();
            t.m_Parent = parent;
            if (parent != null) parent.m_Children.Add(t);
            foreach (Transform child in src.transform.m_Children) CopyTree(child.gameObject, t, map);
            return copy;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = src.GetType(); t != null && !IsOwn(t) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields))
                    if (Serialized(f)) f.SetValue(dst, Copy(f.GetValue(src), f.FieldType, map, depth));
        }

        static bool Serialized(FieldInfo f)
        {
            return !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType);
        }

        static bool Serializable(Type t)
        {
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || IsOwn(t) || (t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t));
        }

        static object Copy(object v, Type declared, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            Object o = v as Object;
            if (o != null) { Object mapped; return map.TryGetValue(o, out mapped) ? mapped : o; }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || IsOwn(t)) return v;
            if (depth > 7) return null;
            if (t.IsArray)
            {
                Array a = (Array)v, copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(Copy(a.GetValue(i), t.GetElementType(), map, depth + 1), i);
                return copy;
            }
            if (v is IList && t.IsGenericType)
            {
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v) list.Add(Copy(item, t.GetGenericArguments()[0], map, depth + 1));
                return list;
            }
            object clone = t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(v, clone, map, depth + 1);
            return clone;
        }
    }
}
