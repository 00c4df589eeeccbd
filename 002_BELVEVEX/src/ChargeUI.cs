/*
 * Drives a charge meter from the scene's AimBar_BB on every late update. The aim bar's bonus
 * amount sets the meter shader's slice value, and the max sprite shows once that amount reaches 1.
 * When audio is on, the charge sound's volume is also stepped toward the bonus amount.
 */
using UnityEngine;

public class ChargeUI : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer m_chargeMax;
    
    [SerializeField]
    private SpriteRenderer m_chargeMeter;
    
    public SpriteRenderer ChargeMaxSprite
    {
        get { return m_chargeMax; }
    }

    [SerializeField]
    private bool m_audioOn;
    private AimBar_BB m_aimBar;

    private float m_currentVolume;

    protected virtual void Start()
    {
        m_aimBar = FindObjectOfType( typeof( AimBar_BB ) ) as AimBar_BB;
        // Gives the meter its own copy of the material, so the SetFloat in UpdateCharge changes
        // only this meter and not other renderers sharing the original.
        m_chargeMeter.renderer.material = Instantiate( m_chargeMeter.renderer.sharedMaterial ) as Material;
    }
    
    protected virtual void UpdateCharge( AimBar_BB aimBar )
    {
        m_chargeMeter.renderer.sharedMaterial.SetFloat( "_SliceY", aimBar.BonusAmount );

        m_chargeMax.gameObject.SetActive( aimBar.BonusAmount >= 1 ? true : false );

        if ( m_audioOn )
        {
            // The bonus is scaled by 100 before stepping, so 0.5 targets 50. The sound is touched
            // only when StepVolume returns true, and it uses the volume StepVolume wrote into
            // m_currentVolume.
            if ( Utilities.StepVolume( aimBar.BonusAmount * 100, ref m_currentVolume, 20 ) )
            {
                AudioManager.UpdateSound( "UI/ShotCharge", "charge", m_currentVolume );
            }
        }
    }
    private void LateUpdate()
    {
        // If Start found no aim bar, the meter is never updated.
        if ( m_aimBar != null )
        {
            UpdateCharge( m_aimBar );
        }
    }
}
