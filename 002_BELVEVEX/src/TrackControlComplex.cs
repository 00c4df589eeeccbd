using UnityEngine;

/// <summary>
/// The battle tank's drive: while self-steering it turns toward its steering destination and
/// drives at the speed of its setting. A garage copy (GaragePhysics) stays where it is put.
/// </summary>
public class TrackControlComplex : TrackControl
{
    [SerializeField] private float m_maxSpeed = 8f;
    [SerializeField] private float m_turnSpeed = 45f;
    [SerializeField] private float m_acceleration = 4f;

    public bool GaragePhysics { get; set; }

    public override void Reset()
    {
        m_Speed = 0f;
        m_isDestroyed = false;
    }

    private void Update()
    {
        float desired = 0f;
        if (!GaragePhysics && !m_isDestroyed && m_SelfSteer && m_SelfSteerDestination != null)
        {
            desired = m_maxSpeed * (int)m_speedSetting / (float)(int)Speed.Full;

            Vector3 toDestination = m_SelfSteerDestination.transform.position - transform.position;
            toDestination.y = 0f;
            if (toDestination.sqrMagnitude > 0.0001f)
            {
                transform.rotation = Quaternion.RotateTowards(transform.rotation,
                    Quaternion.LookRotation(toDestination, Vector3.up), m_turnSpeed * Time.deltaTime);
            }
        }

        m_Speed = Mathf.MoveTowards(m_Speed, desired, m_acceleration * Time.deltaTime);
        transform.position += transform.forward * (m_Speed * Time.deltaTime);
    }
}
