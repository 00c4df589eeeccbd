using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Looks text up by ID in the plain-text table Resources/strings (one "ID=text" per line, "\n"
/// for a line break). An ID with no entry answers itself.
/// </summary>
public class Localiser
{
    const string c_stringsFile = "strings";

    static Localiser m_instance;
    Dictionary<string, string> m_strings = new Dictionary<string, string>();

    public static Localiser Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new Localiser();
            }
            return m_instance;
        }
    }

    Localiser()
    {
        TextAsset table = Resources.Load(c_stringsFile, typeof(TextAsset)) as TextAsset;
        if (table == null)
        {
            Debug.LogWarning("Localiser: no " + c_stringsFile + " table");
            return;
        }
        foreach (string line in table.text.Split('\n'))
        {
            int split = line.IndexOf('=');
            if (split > 0 && !line.StartsWith("#"))
            {
                m_strings[line.Substring(0, split).Trim()] = line.Substring(split + 1).TrimEnd('\r').Replace("\\n", "\n");
            }
        }
    }

    public string GetString(string id)
    {
        string text;
        if (id != null && m_strings.TryGetValue(id, out text))
        {
            return text;
        }
        return id;
    }

    public string GetString(string id, params object[] args)
    {
        return string.Format(GetString(id), args);
    }
}
