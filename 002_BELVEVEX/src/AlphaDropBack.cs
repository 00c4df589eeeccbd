using UnityEngine;

/// <summary>
/// Dims a HUD element's widgets while it cannot be used (knocked back) and brings them back to
/// full alpha, easing either way. Safe to call every frame.
/// </summary>
public class AlphaDropBack : MonoBehaviour
{
    [SerializeField] private UIWidget[] m_widgets;
    [SerializeField] private float m_droppedAlpha = 0.3f;
    [SerializeField] private float m_fadeSpeed = 4f;

    private float m_alpha = 1f;
    private float m_targetAlpha = 1f;

    public void KnockBack()
    {
        m_targetAlpha = m_droppedAlpha;
    }

    public void RestoreAlpha()
    {
        m_targetAlpha = 1f;
    }

    private void Update()
    {
        m_alpha = Mathf.MoveTowards(m_alpha, m_targetAlpha, m_fadeSpeed * Time.deltaTime);
        foreach (UIWidget widget in m_widgets)
        {
            widget.alpha = m_alpha;
        }
    }
}
