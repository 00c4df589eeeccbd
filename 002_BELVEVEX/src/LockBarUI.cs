/*
 * Each frame copies the inherited LockAmount onto a filled lock bar and its hatching. It shows the
 * "locked on" sprite only at full lock, knocks back an alpha element while LockQuality is zero or
 * below, and slides a marker along the bar.
 */
using UnityEngine;

public class LockBarUI : FocusUI {
    [SerializeField]
    private UIFilledSprite m_lockBar;
    [SerializeField]
    private UIFilledSprite m_hatching;

    [SerializeField]
    private UISprite m_lockedOnText;

    [SerializeField]
    private AlphaDropBack m_knockBack;

    [SerializeField]
    private UnityEngine.Transform m_marker;

    [SerializeField]
    private float m_fullWidth = 256.0f;

    void Update()
    {
        m_lockBar.fillAmount = Mathf.Clamp01(LockAmount);

        if (m_lockedOnText != null)
        {
            m_lockedOnText.alpha = LockAmount >= 1.0f ? 1.0f : 0.0f;
        }

        if (m_knockBack != null)
        {
            if (LockQuality <= 0)
            {
                m_knockBack.KnockBack();
            }
            else
            {
                m_knockBack.RestoreAlpha();
            }
        }


        if (m_marker != null)
        {
            // The marker is centred on the bar: with width 256, fill 0 gives -128, 0.5 gives 0 and
            // 1 gives 128.
            float newX = (m_lockBar.fillAmount * m_fullWidth) - (m_fullWidth * 0.5f);
            m_marker.localPosition = new Vector3(newX, 0, 0);
        }

        m_hatching.fillAmount = m_lockBar.fillAmount;
    }
}
