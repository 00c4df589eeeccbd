// Stand-in for NGUI's (old) Localization, written from the game's calls: Get answers the text for a key from the
// "key = value" lines of the language's text asset in Resources, or the key itself when it has none.
using System.Collections.Generic;
using UnityEngine;

public class Localization : MonoBehaviour
{
    static Localization s_instance;
    [SerializeField] string m_language = "English";
    Dictionary<string, string> m_dictionary;

    public static Localization instance
    {
        get
        {
            if (s_instance == null)
                s_instance = (Localization)FindObjectOfType(typeof(Localization));
            if (s_instance == null)
            {
                GameObject go = new GameObject("_Localization");
                DontDestroyOnLoad(go);
                s_instance = go.AddComponent<Localization>();
            }
            return s_instance;
        }
    }

    public string Get(string key)
    {
        if (m_dictionary == null)
        {
            m_dictionary = new Dictionary<string, string>();
            TextAsset asset = Resources.Load(m_language, typeof(TextAsset)) as TextAsset;
            foreach (string line in asset != null ? asset.text.Split('\n') : new string[0])
            {
                int eq = line.IndexOf('=');
                if (eq > 0)
                    m_dictionary[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
        }
        string value;
        return m_dictionary.TryGetValue(key, out value) ? value : key;
    }
}
