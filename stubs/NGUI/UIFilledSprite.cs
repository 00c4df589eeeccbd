// Stand-in for NGUI's UIFilledSprite, written from the game's calls: a sprite drawn filled to fillAmount (0..1).
using UnityEngine;

public class UIFilledSprite : UISprite
{
    [SerializeField] float m_fillAmount = 1f;

    public float fillAmount
    {
        get { return m_fillAmount; }
        set { m_fillAmount = Mathf.Clamp01(value); }
    }
}
