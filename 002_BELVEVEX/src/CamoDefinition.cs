using System;
using UnityEngine;

/// <summary>
/// Contains information regarding the current user's camo customization (as well as persistence support).
/// </summary>
[Serializable]
public class CamoDefinition
{
    /// <summary>
    /// This must match the number of rows in m_colorOrders, since GetColorOrderIndices clamps
    /// against it.
    /// </summary>
    public const int c_numColourOrders = 6;

    [SerializeField]
    private int m_camoIndex;

    public int CamoIndex
    {
        get { return m_camoIndex; }
        set { m_camoIndex = value; }
    }

    [SerializeField]
    private int m_swatchIndex;

    public int SwatchIndex
    {
        get { return m_swatchIndex; }
        set { m_swatchIndex = value; }
    }

    [SerializeField]
    private float[] m_damage = new float[16];

    public float[] Damages
    {
        get { return m_damage; }
        set { m_damage = value; }
    }

    /// <summary>
    /// Gets or sets the index of the colour order. Valid values are 0 through 5.
    /// </summary>
    /// <value>
    /// The index of the colour order.
    /// </value>
    [SerializeField]
    private int m_colorOrder;

    public int ColorOrderIndex
    {
        get { return m_colorOrder; }
        set { m_colorOrder = value; }
    }

    /// <summary>
    /// Gets the colour order array. This depends on the <see cref="ColorOrderIndex" /> property.
    /// </summary>
    /// <value>
    /// The color order.
    /// </value>
    public int[] ColorOrder
    {
        get
        {
            // An out-of-range index falls back to the identity order rather than throwing.
            if (m_colorOrder >= 0 && m_colorOrder < m_colorOrders.Length)
                return m_colorOrders[m_colorOrder];

            return m_colorOrders[0];
        }
    }

    /// <summary>
    /// Gets the color order indicies for the given color order.
    /// </summary>
    /// <param name="colorOrder">The color order.</param>
    /// <returns>The color oder indicies.</returns>
    public int[] GetColorOrderIndices(int colorOrder)
    {
        // Clamping maps bad values to the nearest valid order, so -3 becomes 0 and 9 becomes 5.
        // ColorOrder instead falls back to 0.
        colorOrder = Mathf.Clamp(colorOrder, 0, c_numColourOrders - 1);
        return m_colorOrders[colorOrder];
    }

    /// <summary>
    /// All the possible colour orders (this depends on the order returned by the Math.PermutationExtensions class).
    /// </summary>
    private static int[][] m_colorOrders = new int[][]
    {
        new[] { 0, 1, 2 },
        new[] { 0, 2, 1 },
        new[] { 1, 0, 2 },
        new[] { 1, 2, 0 },
        new[] { 2, 0, 1 },
        new[] { 2, 1, 0 },
    };
}
