using UnityEngine;

/// <summary>
/// The screen effect on the battle camera: vignette, noise, warp and bloom amounts, which
/// FxAnimator eases and this pushes to the effect material each frame.
/// </summary>
public class FxController : MonoBehaviour
{
    public float m_vignetteStrength;
    public float m_noiseIntensity;
    public float m_warpScale;
    public float m_bloomAmount;

    [SerializeField] private Material m_material;

    private void LateUpdate()
    {
        if (m_material != null)
        {
            m_material.SetFloat("_VignetteStrength", m_vignetteStrength);
            m_material.SetFloat("_NoiseIntensity", m_noiseIntensity);
            m_material.SetFloat("_WarpScale", m_warpScale);
            m_material.SetFloat("_BloomAmount", m_bloomAmount);
        }
    }
}
