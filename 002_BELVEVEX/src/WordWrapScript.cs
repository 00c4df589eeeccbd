/*
 * Rebuilds the wrapped text each time the text id or the width is set; Text only reads back what
 * the TextMesh holds.
 */
using System.Text;
using UnityEngine;

/// <summary>
/// Puts a localised string into the TextMesh beside it, broken into lines no wider than MaxWidth
/// (in characters of m_characterWidth).
/// </summary>
[RequireComponent(typeof(TextMesh))]
public class WordWrapScript : MonoBehaviour
{
    [SerializeField] private float m_maxWidth = 300f;
    [SerializeField] private float m_characterWidth = 10f;

    private string m_textID;

    public string Text { get { return GetComponent<TextMesh>().text; } }

    public string TextID
    {
        set
        {
            m_textID = value;
            Wrap();
        }
    }

    public float MaxWidth
    {
        get { return m_maxWidth; }
        set
        {
            m_maxWidth = value;
            Wrap();
        }
    }

    private void Wrap()
    {
        string text = m_textID == null ? string.Empty : Localiser.Instance.GetString(m_textID);
        // With the defaults 300 and 10, a line holds 30 characters; the floor of 1 keeps a very
        // small width from giving 0.
        int maxChars = Mathf.Max(1, Mathf.FloorToInt(m_maxWidth / m_characterWidth));
        StringBuilder wrapped = new StringBuilder();
        int lineLength = 0;
        foreach (string word in text.Split(' '))
        {
            // A word is never split: one longer than the limit gets a line to itself.
            if (lineLength > 0 && lineLength + 1 + word.Length > maxChars)
            {
                wrapped.Append('\n');
                lineLength = 0;
            }
            else if (lineLength > 0)
            {
                wrapped.Append(' ');
                lineLength++;
            }
            wrapped.Append(word);
            int newline = word.LastIndexOf('\n');
            // A word holding its own line break resets the count to the characters after that
            // break, so "ab", newline, "cde" leaves a length of 3.
            lineLength = newline >= 0 ? word.Length - newline - 1 : lineLength + word.Length;
        }
        GetComponent<TextMesh>().text = wrapped.ToString();
    }
}
