/*
 * Tab button that exposes a swatch category set in the inspector.
 */
using UnityEngine;

public class SwatchCategoryTabButton : TabButton
{
    public SwatchItem.SwatchCategory Category { get { return m_category; } }

    [SerializeField] private SwatchItem.SwatchCategory m_category;
}
