/*
 * Update turns mouse drags into yaw and pitch speeds, lets those speeds decay after release, and
 * eases the look-at offset toward DesiredOffset. GetFrame then builds an orbit pose from those
 * angles. When SmoothTransition is set, GetFrame captures the main camera's current pose once and
 * blends from it to the orbit pose over m_smoothTime seconds.
 */
using UnityEngine;

/// <summary>
/// Orbits a target that the player turns by dragging; the drag keeps spinning and slows down when
/// released. Looks at the target raised by an offset that eases toward DesiredOffset.
/// </summary>
public class CameraLookAtScript : CameraFrameProvider
{
    [SerializeField] private Transform m_target;
    [SerializeField] private float m_distance = 8f;
    [SerializeField] private float m_pitch = 15f;
    [SerializeField] private float m_minPitch = 5f;
    [SerializeField] private float m_maxPitch = 60f;
    [SerializeField] private float m_degreesPerPixel = 0.3f;
    [SerializeField] private float m_damping = 4f;
    [SerializeField] private float m_offsetSpeed = 2f;
    [SerializeField] private float m_smoothTime = 0.5f;

    private float m_yaw;
    private float m_yawSpeed;
    private float m_pitchSpeed;
    private Vector3 m_lastMouse;
    private Vector3 m_offset;
    private float m_smoothTimer;
    private CameraFrame m_frame;
    private CameraFrame m_orbitFrame;
    private CameraFrame m_startFrame;
    private float m_fov = 45f;

    public Vector3 DesiredOffset { get; set; }
    public bool SmoothTransition { get; set; }

    public float CameraFOV
    {
        get { return m_fov; }
        set { m_fov = value; }
    }

    public bool IsMoving
    {
        get { return Mathf.Abs(m_yawSpeed) > 0.5f || Mathf.Abs(m_pitchSpeed) > 0.5f; }
    }

    private void Update()
    {
        float dt = Time.deltaTime;
        if (Input.GetMouseButtonDown(0))
        {
            // Records the press position so the first drag frame measures from here.
            m_lastMouse = Input.mousePosition;
        }
        else if (Input.GetMouseButton(0) && dt > 0f)
        {
            Vector3 drag = Input.mousePosition - m_lastMouse;
            m_lastMouse = Input.mousePosition;
            // Speeds are in degrees per second: a 10 pixel drag at 0.3 degrees per pixel over 0.02
            // s gives 150.
            m_yawSpeed = drag.x * m_degreesPerPixel / dt;
            m_pitchSpeed = -drag.y * m_degreesPerPixel / dt;
        }
        else
        {
            // With damping 4 and dt 0.02, about 92% of the speed is kept each frame; a frame
            // longer than 1/damping stops it outright.
            float keep = 1f - Mathf.Clamp01(m_damping * dt);
            m_yawSpeed *= keep;
            m_pitchSpeed *= keep;
        }

        m_yaw += m_yawSpeed * dt;
        m_pitch = Mathf.Clamp(m_pitch + m_pitchSpeed * dt, m_minPitch, m_maxPitch);
        Vector3 toOffset = DesiredOffset - m_offset;
        float step = m_offsetSpeed * dt;
        // The offset moves at a steady m_offsetSpeed units per second and lands exactly on
        // DesiredOffset once it is within one step.
        m_offset = toOffset.magnitude <= step ? DesiredOffset : m_offset + toOffset.normalized * step;
    }

    public override CameraFrame GetFrame()
    {
        if (m_frame == null)
        {
            m_frame = CameraFrame.CreateInstance<CameraFrame>();
            m_orbitFrame = CameraFrame.CreateInstance<CameraFrame>();
        }

        Vector3 lookAt = m_target.position + m_offset;
        Quaternion rotation = Quaternion.Euler(m_pitch, m_yaw, 0f);
        // The camera sits m_distance back along the rotation's forward from the look-at point, and
        // that distance is also the focus distance.
        m_orbitFrame.Set(lookAt - rotation * Vector3.forward * m_distance, rotation, m_fov, m_distance);

        // A smooth transition blends over from wherever the camera is now.
        if (SmoothTransition)
        {
            SmoothTransition = false;
            m_startFrame = CameraFrame.CreateFromCamera(Camera.main);
            m_smoothTimer = 0f;
        }

        if (m_startFrame != null && m_smoothTimer < m_smoothTime)
        {
            m_smoothTimer += Time.deltaTime;
            m_frame.Lerp(m_startFrame, m_orbitFrame, Mathf.Clamp01(m_smoothTimer / m_smoothTime));
        }
        else
        {
            // Lerping the orbit frame with itself copies it into the returned frame.
            m_frame.Lerp(m_orbitFrame, m_orbitFrame, 0f);
        }
        return m_frame;
    }

    public override CameraFrame GetLastCalculatedFrame()
    {
        return m_frame;
    }
}
