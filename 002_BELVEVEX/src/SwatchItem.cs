/*
 * A GameItem carrying three colours and a category; it is tracked by its inherited ShopId, and its
 * colours default to white, red and blue.
 */
using UnityEngine;

[System.Serializable]
public class SwatchItem : GameItem
{
    [SerializeField]
    private Color m_color0 = Color.white;
    [SerializeField]
    private Color m_color1 = Color.red;
    [SerializeField]
    private Color m_color2 = Color.blue;

    [SerializeField]
    private SwatchCategory  m_category = SwatchCategory.Premium;
    
    public Color Color0 { get{ return m_color0; } set { m_color0 = value; } }

    public Color Color1 { get { return m_color1; } set { m_color1 = value; } }

    public Color Color2 { get { return m_color2; } set { m_color2 = value; } }

    public SwatchCategory Category { get { return m_category; } set { m_category = value; } }

    /// <summary>
    /// Enumerator used for tracking swatch data.
    /// </summary>
    public enum SwatchCategory
    {
        Premium = 0,
        Conceal,
        Disguise,
        Disrupt,
        /// <summary>
        /// NumCategories follows the last real category, so it equals the count of categories, 4,
        /// and can bound loops over them.
        /// </summary>
        NumCategories
    }
}
