/*
 * Keeps a rolling list of printed lines, dropping the oldest once more than m_maxLines are held,
 * and draws them with IMGUI only while m_visible is set. Instance points at the live console and
 * is cleared only by that same object.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The developer console: keeps the latest lines and draws them over the game while
/// shown.
/// </summary>
public class ConsoleManager : MonoBehaviour
{
    [SerializeField] private int m_maxLines = 50;
    [SerializeField] private bool m_visible;

    private List<string> m_lines = new List<string>();

    public static ConsoleManager Instance { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void Print(string text, Color colour)
    {
        m_lines.Add(text);
        // Trims one line per call: with a limit of 50, the 51st print removes the first line.
        if (m_lines.Count > m_maxLines)
        {
            m_lines.RemoveAt(0);
        }
    }

    void OnGUI()
    {
        if (!m_visible)
        {
            return;
        }
        for (int i = 0; i < m_lines.Count; ++i)
        {
            GUILayout.Label(m_lines[i]);
        }
    }
}
