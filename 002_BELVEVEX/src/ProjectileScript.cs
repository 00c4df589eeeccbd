using UnityEngine;

/// <summary>
/// A shell in flight: it follows a ballistic arc to its aim point in the given time, then goes
/// back to its pool.
/// </summary>
public class ProjectileScript : MonoBehaviour
{
    private static readonly Vector3 s_gravity = new Vector3(0f, -9.81f, 0f);

    private Vector3 m_start;
    private Vector3 m_velocity;
    private float m_flightTime;
    private float m_elapsed;

    public InstanceManager<ProjectileScript> Owner { get; set; }
    public Battle.BattleConstants.ShotDetails Details { get; set; }

    /// <summary>
    /// The launch velocity that carries a shell from one point to another in the given time.
    /// </summary>
    public static Vector3 CalculateVelocity(Vector3 from, Vector3 to, float time)
    {
        return (to - from) * (1f / time) - s_gravity * (0.5f * time);
    }

    public void Fire(GameObject target, float time)
    {
        Fire(target, target.transform.position, time);
    }

    public void Fire(GameObject target, Vector3 aimPoint, float time)
    {
        m_start = transform.position;
        m_flightTime = time;
        m_elapsed = 0f;
        m_velocity = CalculateVelocity(m_start, aimPoint, time);
        transform.rotation = Quaternion.LookRotation(m_velocity);
    }

    private void Update()
    {
        m_elapsed = Mathf.Min(m_elapsed + Time.deltaTime, m_flightTime);
        transform.position = m_start + m_velocity * m_elapsed + s_gravity * (0.5f * m_elapsed * m_elapsed);
        transform.rotation = Quaternion.LookRotation(m_velocity + s_gravity * m_elapsed);

        if (m_elapsed >= m_flightTime)
        {
            Owner.Finish(this);
        }
    }
}
