// Stand-in for Unity's Resources (UnityEngine): reads the Resources folder next to the build; art that is
// not there comes back as a blank placeholder of the asked type.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<(string, Type), Object> s_Cache = new Dictionary<(string, Type), Object>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset;
            if (s_Cache.TryGetValue((path, systemTypeInstance), out asset) && asset) return asset;
            string file = FindFile(path);
            string name = Path.GetFileName(path);
            // Only text assets read the found file; any other type gets a blank object even when
            // the file exists, where Unity would load it.
            if (file != null && systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                byte[] bytes = File.ReadAllBytes(file);
                asset = new TextAsset { m_Bytes = bytes, m_Text = Encoding.UTF8.GetString(bytes) };
            }
            else if (systemTypeInstance.IsAssignableFrom(typeof(GameObject)) || typeof(Component).IsAssignableFrom(systemTypeInstance))
            {
                GameObject go = new GameObject(name) { m_IsAsset = true };
                PlayerLoop.s_GameObjects.Remove(go);
                asset = typeof(Component).IsAssignableFrom(systemTypeInstance) ? (Object)go.AddComponent(systemTypeInstance) : go;
            }
            else if (typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance)) asset = ScriptableObject.CreateInstance(systemTypeInstance);
            else asset = (Object)Activator.CreateInstance(systemTypeInstance, true);
            asset.name = name;
            s_Cache[(path, systemTypeInstance)] = asset;
            return asset;
        }

        static string FindFile(string path)
        {
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            if (File.Exists(full)) return full;
            string[] found = Directory.GetFiles(dir, Path.GetFileName(full) + ".*");
            return found.Length > 0 ? found[0] : null;
        }

        /// <summary>
        /// Does nothing here; Unity frees the asset's memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { m_Done = true }; }
    }

    public class TextAsset : Object
    {
        internal string m_Text = "";
        internal byte[] m_Bytes = new byte[0];
        public string text { get { return m_Text; } }
        public byte[] bytes { get { return m_Bytes; } }
        public override string ToString() { return m_Text; }
    }
}
