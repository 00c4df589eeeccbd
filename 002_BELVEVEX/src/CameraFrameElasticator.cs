using UnityEngine;

/// <summary>
/// Follows another provider's frames with a lag: the larger the Elasticity (seconds), the looser
/// the follow.
/// </summary>
public class CameraFrameElasticator : CameraFrameProvider
{
    private CameraFrameProvider m_provider;
    private CameraFrame m_frame;

    public float Elasticity { get; set; }

    public CameraFrameProvider Provider
    {
        get { return m_provider; }
        set
        {
            m_provider = value;
            // Restarts on the new provider's pose rather than swinging over from the old one.
            m_frame = null;
        }
    }

    public override CameraFrame GetFrame()
    {
        CameraFrame target = m_provider.GetFrame();
        if (m_frame == null)
        {
            m_frame = CameraFrame.CreateInstance<CameraFrame>();
            m_frame.Lerp(target, target, 0f);
        }
        else
        {
            float t = Elasticity > 0f ? Mathf.Clamp01(Time.deltaTime / Elasticity) : 1f;
            m_frame.Lerp(m_frame, target, t);
        }
        return m_frame;
    }

    public override CameraFrame GetLastCalculatedFrame()
    {
        return m_frame;
    }
}
