using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

[System.Serializable]
public class SwatchList : ScriptableObject
{
    [SerializeField]
    private List<SwatchItem> m_swatches;

    /// <summary>
    /// Shortcucut to the list of items.
    /// </summary>
    public List<SwatchItem> Swatches { get{ return m_swatches; } set{ m_swatches = value; } }

    public SwatchItem this[int index]
    {
        get{ return Swatches[index]; }
    }

    /// <summary>
    /// Returns the swatch index for a shop ID, or 0 if none matches
    /// </summary>
    public int GetSwatchIndexForID(string shopID)
    {
        for (int i = 0; i < m_swatches.Count; i++)
        {
            if (m_swatches[i].ShopId == shopID)
            {
                return i;
            }
        }
        return 0;
    }
}
