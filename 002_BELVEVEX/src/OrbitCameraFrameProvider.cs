/*
 * Each Update turns the yaw at the preset's speed. GetFrame then places the camera on a circle
 * around the target, measured from the target's own heading. The CameraFrame is created once and
 * reused on every call.
 */
using UnityEngine;

/// <summary>
/// Circles a target at a preset's distance and pitch, turning about it at the preset's yaw speed.
/// </summary>
public class OrbitCameraFrameProvider : CameraFrameProvider
{
    [SerializeField] private OrbitCameraPreset m_preset = new OrbitCameraPreset();

    private CameraFrame m_frame;
    private float m_yaw;

    public Transform Target { get; set; }

    public void LoadFromPreset(OrbitCameraPreset preset)
    {
        m_preset = preset;
        // Until this is called, m_yaw starts at 0 rather than at the serialized preset's Yaw.
        m_yaw = preset.Yaw;
    }

    private void Update()
    {
        m_yaw += m_preset.YawSpeed * Time.deltaTime;
    }

    public override CameraFrame GetFrame()
    {
        if (m_frame == null)
        {
            m_frame = CameraFrame.CreateInstance<CameraFrame>();
        }

        // Target must be set before GetFrame is called.
        Vector3 lookAt = Target.position + Vector3.up * m_preset.Height;
        Vector3 forward = Target.forward;
        // A target facing +x gives Atan2(1, 0), which is 90 degrees.
        float heading = Mathf.Atan2(forward.x, forward.z) * Mathf.Rad2Deg;
        Quaternion rotation = Quaternion.Euler(m_preset.Pitch, heading + m_yaw, 0f);
        // The camera steps back Distance along its own view direction, so it always faces the
        // look-at point. With pitch 15 and distance 10, it sits about 2.6 above and 9.7 behind
        // that point.
        Vector3 position = lookAt - rotation * Vector3.forward * m_preset.Distance;
        m_frame.Set(position, rotation, m_preset.FieldOfView, m_preset.Distance);
        return m_frame;
    }

    /// <summary>
    /// Returns null until GetFrame has run once.
    /// </summary>
    public override CameraFrame GetLastCalculatedFrame()
    {
        return m_frame;
    }
}
