/*
 * Gives tests reflection access to fields and methods by name, including private members of base
 * classes, and can add a component with its fields already set before Awake runs.
 */
using System.Reflection;
using UnityEngine;

namespace Tests.Framework
{
    // Sets serialized fields as Unity's loader would, and builds scene objects before their Awake.
    static class Loader
    {
        public static void Set(object target, string field, object value)
        {
            // Walks from the most derived type up to object. Private fields of a base class are
            // only visible to GetField on the class that declares them, hence DeclaredOnly at each
            // level. The first match wins, so a field that a subclass redeclares hides the base
            // class field of the same name.
            for (System.Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (f != null) { f.SetValue(target, value); return; }
            }
            // If no type in the chain declares the field, the call throws rather than silently
            // ignoring the name.
            throw new System.MissingFieldException(target.GetType().Name, field);
        }

        public static T Get<T>(object target, string field)
        {
            for (System.Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                // The cast throws InvalidCastException if T does not match the field's stored
                // value.
                if (f != null) return (T)f.GetValue(target);
            }
            throw new System.MissingFieldException(target.GetType().Name, field);
        }

        // Adds a component to an inactive object, sets its fields, then lets it wake as a loaded scene does.
        public static T Add<T>(GameObject go, params object[] fields) where T : Component
        {
            bool active = go.activeSelf;
            // Unity does not run Awake for a component added to an inactive object until that
            // object is activated. Deactivating first lets the fields be set before Awake.
            go.SetActive(false);
            T c = go.AddComponent<T>();
            // The arguments come as name and value pairs. An odd number of arguments makes
            // fields[i + 1] go past the end and throw.
            for (int i = 0; i < fields.Length; i += 2) Set(c, (string)fields[i], fields[i + 1]);
            // The object's earlier active state is restored. If it was inactive, Awake waits until
            // it is activated.
            go.SetActive(active);
            return c;
        }

        public static object Call(object target, string method, params object[] args)
        {
            for (System.Type t = target.GetType(); t != null; t = t.BaseType)
            {
                // This looks methods up by name only, so two overloads declared on the same type
                // throw AmbiguousMatchException.
                MethodInfo m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (m != null) return m.Invoke(target, args);
            }
            throw new System.MissingMethodException(target.GetType().Name, method);
        }
    }
}
