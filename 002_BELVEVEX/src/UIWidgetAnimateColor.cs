using UnityEngine;

/// <summary>
/// Animatable colour, brightening (additive) and fill of a filled sprite, passed on to the sprite
/// each frame so Animation clips can drive them.
/// </summary>
public class UIWidgetAnimateColor : MonoBehaviour
{
    public Color color = Color.white;
    public float additive;
    public float fillAmount = 1f;

    [SerializeField] private UIFilledSprite m_sprite;

    void LateUpdate()
    {
        Color shown = color;
        shown.r = Mathf.Clamp01(shown.r + additive);
        shown.g = Mathf.Clamp01(shown.g + additive);
        shown.b = Mathf.Clamp01(shown.b + additive);
        m_sprite.color = shown;
        m_sprite.fillAmount = fillAmount;
    }
}
