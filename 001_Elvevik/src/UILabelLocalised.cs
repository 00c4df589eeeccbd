/*
 * Looks up the label's text from the localiser by ID and writes it into the UILabel found on the
 * same object.
 */
using UnityEngine;

/// <summary>
/// Drives the UILabel beside it from a localisation ID; Text sets literal text instead.
/// </summary>
public class UILabelLocalised : MonoBehaviour
{
    [SerializeField] protected string m_textID = string.Empty;

    protected UILabel m_label;

    protected virtual void Awake()
    {
        m_label = GetComponent<UILabel>();
        // An empty ID skips the lookup, so the label keeps the text it was authored with.
        if (!string.IsNullOrEmpty(m_textID))
        {
            RefreshText();
        }
    }

    public string TextID
    {
        get { return m_textID; }
        set
        {
            // Before Awake the label is still null, so RefreshText only stores the ID here. Awake
            // then does the lookup.
            m_textID = value;
            RefreshText();
        }
    }

    public string Text
    {
        get { return m_label.text; }
        set { m_label.text = value; }
    }

    public bool Enabled
    {
        get { return m_label.enabled; }
        set { m_label.enabled = value; }
    }

    public virtual void RefreshText()
    {
        if (m_label != null)
        {
            m_label.text = Localiser.Instance.GetString(m_textID);
        }
    }

    /// <summary>
    /// Fills the localised string with args. It uses the label found in Awake, so call it only
    /// after Awake.
    /// </summary>
    public void Format(params object[] args)
    {
        m_label.text = Localiser.Instance.GetString(m_textID, args);
    }
}
