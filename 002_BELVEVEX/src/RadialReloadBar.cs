/*
 * Drives a radial reload bar through shader properties. Awake copies the material and records its
 * two base colours. Each UpdateMaterials call writes the reload position to _Size. During a
 * knockback with a positive delay, it also writes the knocked-back-from position to _Size2, pulses
 * the main colour's alpha and fades the knockback colour's alpha.
 */
using UnityEngine;

public class RadialReloadBar : MonoBehaviour
{
    [SerializeField]
    private MeshRenderer m_meshRenderer;

    private Material ReloadMaterial
    {
        get
        {
            if ( m_meshRenderer != null )
            {
                return m_meshRenderer.renderer.sharedMaterial;
            }

            return null;
        }
    }

    private Color m_mainColor;
    private Color m_knockbackColor;

    void Awake()
    {
        // The copy keeps per-bar size and colour changes from reaching other renderers that share
        // the asset. The colours read next are the untouched base values that every call starts
        // from.
        m_meshRenderer.renderer.sharedMaterial = Instantiate( m_meshRenderer.renderer.sharedMaterial ) as Material;
        m_mainColor = ReloadMaterial.GetColor( "_Color" );
        m_knockbackColor = ReloadMaterial.GetColor( "_Color2" );
    }

    private float m_pulser = 0;

    public void UpdateMaterials( BattleReloadBar reloader )
    {
        if ( ReloadMaterial != null )
        {
            //Set values
            Color mainColor = m_mainColor;
            Color knockbackColor = m_knockbackColor;

            float deltaPulse = ( 5.0f * Time.deltaTime );
            // m_pulser grows by 5 per second, and PingPong folds it into 0→1→0, so one full pulse
            // lasts 0.4 seconds.
            float pulse = Mathf.PingPong( m_pulser += deltaPulse, 1.0f );
    
            ReloadMaterial.SetFloat( "_Size", reloader.ReloadPosition );

            if ( reloader.IsKnockedBack && reloader.KnockBackDelay > 0 )
            {
                ReloadMaterial.SetFloat( "_Size2", reloader.KnockedBackFrom );

                mainColor.a *= pulse;
                // Knockback fades out as the remaining delay drops: ReloadDelay 0.5 with
                // KnockBackDelay 2 scales alpha by 0.25. The KnockBackDelay > 0 check above keeps
                // this division from using zero.
                knockbackColor.a *= Mathf.Clamp01( reloader.ReloadDelay / reloader.KnockBackDelay );
            }
            else
            {
                ReloadMaterial.SetFloat( "_Size2", 0 );
            }

            ReloadMaterial.SetColor( "_Color", mainColor );
            ReloadMaterial.SetColor( "_Color2", knockbackColor );
        }
    }
}
