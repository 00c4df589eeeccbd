// Stand-in for Unity's message dispatch (UnityEngine): calls a behaviour's method by name, as the engine does.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            (Type, string) key = (type, name);
            MethodInfo found;
            if (s_Methods.TryGetValue(key, out found)) return found;
            for (Type t = type; found == null && t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition) { found = m; if (m.GetParameters().Length == 0) break; }
            s_Methods[key] = found;
            return found;
        }

        // Calls the named method of a MonoBehaviour or ScriptableObject (0 or 1 argument); an exception is logged. Returns what it returned.
        internal static object Call(Object c, string name, object value = null)
        {
            if (!(c is MonoBehaviour) && !(c is ScriptableObject)) return null;
            MethodInfo m = Find(c.GetType(), name);
            if (m == null) return null;
            try
            {
                ParameterInfo[] ps = m.GetParameters();
                object arg = value ?? (ps.Length == 1 && ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null);
                return m.Invoke(c, ps.Length == 0 ? null : new object[] { arg });
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        internal static bool Send(GameObject go, string name, object value)
        {
            bool received = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c.m_Destroyed || !(c is MonoBehaviour) || Find(c.GetType(), name) == null) continue;
                received = true;
                Call(c, name, value);
            }
            return received;
        }
    }
}
