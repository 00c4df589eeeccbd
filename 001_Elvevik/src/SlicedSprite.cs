using UnityEngine;

/// <summary>
/// A nine-sliced sprite: its tint, its size and the border widths that do not stretch.
/// </summary>
public class SlicedSprite : MonoBehaviour
{
    [SerializeField] Color m_color = Color.white;
    [SerializeField] Vector3 m_size = Vector3.one;
    [SerializeField] float m_leftSlice;
    [SerializeField] float m_rightSlice;
    [SerializeField] float m_topSlice;
    [SerializeField] float m_bottomSlice;

    public Color color
    {
        get { return m_color; }
        set { m_color = value; }
    }

    public Vector3 Size
    {
        get { return m_size; }
        set { m_size = value; }
    }

    public float LeftSlice { get { return m_leftSlice; } }
    public float RightSlice { get { return m_rightSlice; } }
    public float TopSlice { get { return m_topSlice; } }
    public float BottomSlice { get { return m_bottomSlice; } }
}
