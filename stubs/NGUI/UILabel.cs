// Stand-in for NGUI's UILabel, written from the game's calls. With no font, every glyph is one unit wide
// and one line high (the transform's localScale gives pixels); text wraps at lineWidth pixels on spaces,
// up to maxLineCount lines (0: no limit).
using System.Text;
using UnityEngine;

public class UILabel : UIWidget
{
    [SerializeField] string m_text = "";
    public int lineWidth;
    public int maxLineCount;

    public string text
    {
        get { return m_text; }
        set { m_text = value; }
    }

    // The part of text that fits, with the spaces it breaks at turned into line breaks (same length as that part).
    public string processedText
    {
        get { Vector2 size; return Process(out size); }
    }

    public override Vector2 relativeSize
    {
        get { Vector2 size; Process(out size); return size; }
    }

    string Process(out Vector2 size)
    {
        size = Vector2.zero;
        if (string.IsNullOrEmpty(m_text))
            return "";
        float scale = transform.localScale.x;
        int perLine = (lineWidth > 0 && scale > 0f) ? Mathf.Max(1, Mathf.FloorToInt(lineWidth / scale)) : int.MaxValue;
        StringBuilder sb = new StringBuilder();
        int lines = 1, col = 0, widest = 0, lastSpace = -1;
        foreach (char c in m_text)
        {
            bool full = c == '\n' || col >= perLine;
            if (full && maxLineCount > 0 && lines >= maxLineCount)
            {
                if (c != '\n' && c != ' ' && lastSpace >= 0)
                    sb.Length = lastSpace + 1;
                break;
            }
            if (full)
            {
                lines++;
                if (c == '\n' || c == ' ')
                {
                    sb.Append('\n');
                    col = 0;
                    lastSpace = -1;
                    continue;
                }
                if (lastSpace >= 0)
                    sb[lastSpace] = '\n';
                col = lastSpace >= 0 ? sb.Length - lastSpace - 1 : 0;
                lastSpace = -1;
            }
            if (c == ' ')
                lastSpace = sb.Length;
            sb.Append(c);
            col++;
            widest = Mathf.Max(widest, col);
        }
        size = new Vector2(widest, lines);
        return sb.ToString();
    }
}
