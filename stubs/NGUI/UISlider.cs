// Stand-in for NGUI's UISlider, written from the game's calls: a value from 0 to 1.
using UnityEngine;

public class UISlider : MonoBehaviour
{
    [SerializeField] float m_value = 1f;

    public float sliderValue
    {
        get { return m_value; }
        set { m_value = Mathf.Clamp01(value); }
    }
}
