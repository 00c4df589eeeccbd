using UnityEngine;

/// <summary>
/// A class for free (non-NGui) shop item.
/// FreeItem is a type of item that is not shown as a button in NGui, but exists just as a few lines of code.
/// This usually corresponds to a weapon or a single-shot power-up in the shop.
/// Store count in SecurePrefs and methods to get and set count.
/// </summary>
public class FreeItem
{
    /// <summary>
    /// The start count is only a fallback; the first read of Count replaces it with any stored
    /// value under Name + "_count".
    /// </summary>
    public FreeItem(ShopItem.ShopItemType type, string name, int startCount)
    {
        Name = name;
        ItemType = type;
        m_numItems = startCount;
    }

    private bool m_statusRead = false;

    private int m_numItems = 0;

    public ShopItem.ShopItemType ItemType { get; set; }

    public string Name { get; set; }

    string id_count { get { return Name + "_count"; } }

    public int Count
    {
        get
        {
            // The stored value is read once and cached, so later changes to SecurePrefs made
            // elsewhere are not seen.
            if (!m_statusRead)
            {
                m_numItems = SecurePrefs.GetInt(id_count, m_numItems);
                m_statusRead = true;
            }

            return m_numItems;
        }
        set
        {
            // Negative values are ignored, yet the current count is still written back to storage.
            if (value >= 0)
            {
                m_numItems = value;
            }
            SecurePrefs.SetInt(id_count, m_numItems);
        }
    }
}
