/*
 * Draws a straight reload bar with two NGUI filled sprites. The main fill always shows the reload
 * position. During a knockback with a positive delay, the kickback fill shows the
 * knocked-back-from position, both sprites pulse between their full and dimmed colours, and the
 * kickback fades as the remaining delay falls. Outside a knockback, the kickback fill is empty and
 * both sprites get their full colours.
 */
using UnityEngine;

public class StraightReloadBar : MonoBehaviour
{
    [SerializeField]
    private UIFilledSprite m_kickback;
    
	[SerializeField]
    private UIFilledSprite m_bar;

    private float m_pulser = 0;

    [SerializeField]
    private float m_pulseDimAmount = 0.5f;

    private Color m_kickbackColor0 = Color.white;
    private Color m_kickbackColor1 = Color.white;
    private Color m_barColor0 = Color.white;
    private Color m_barColor1 = Color.white;

    private void Awake()
    {
        m_kickbackColor0 = m_kickback.color;
        // Multiplying a Color scales alpha too: with 0.5, white (1,1,1,1) becomes
        // (0.5,0.5,0.5,0.5).
        m_kickbackColor1 = m_kickback.color * m_pulseDimAmount;

        m_barColor0 = m_bar.color;
        m_barColor1 = m_bar.color * m_pulseDimAmount;
    }

    public void UpdateBars( BattleReloadBar reloader )
    {
        float deltaPulse = ( 5.0f * Time.deltaTime );
        // The same 0.4-second pulse as the radial bar: 5 units per second folded into 0→1→0.
        float pulse = Mathf.PingPong( m_pulser += deltaPulse, 1.0f );

        Color barColor = m_barColor0;
        Color kickbackColor = m_kickbackColor0;

        m_bar.fillAmount = reloader.ReloadPosition;

        if ( reloader.IsKnockedBack && reloader.KnockBackDelay > 0 )
        {
            m_kickback.fillAmount = reloader.KnockedBackFrom;

                barColor = Color.Lerp( m_barColor0, m_barColor1, pulse );
                kickbackColor = Color.Lerp( m_kickbackColor0, m_kickbackColor1, pulse );
                // dim the kickback colour even more
                kickbackColor.a *= Mathf.Clamp01( reloader.ReloadDelay / reloader.KnockBackDelay );
        }
        else
        {
            // With the kickback fill set to zero, the default colours restored below undo any
            // dimming left from the last knockback.
            m_kickback.fillAmount = 0;
        }
  
        m_bar.color = barColor;
        m_kickback.color = kickbackColor;
    }
}
