// Stand-in for NGUI's UIWidget, written from the game's calls: colour, alpha and the size used for bounds.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    [SerializeField] Color m_color = Color.white;

    public Color color
    {
        get { return m_color; }
        set { m_color = value; }
    }

    public float alpha
    {
        get { return m_color.a; }
        set { m_color.a = value; }
    }

    public Transform cachedTransform
    {
        get { return transform; }
    }

    // Size in local units of the widget's transform (its localScale gives pixels); the widget is centred on its pivot.
    public virtual Vector2 relativeSize
    {
        get { return new Vector2(1f, 1f); }
    }

    public virtual void MakePixelPerfect()
    {
    }
}
