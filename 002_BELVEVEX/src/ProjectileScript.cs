using UnityEngine;

/// <summary>
/// A shell in flight: it follows a ballistic arc to its aim point in the given time, then goes
/// back to its pool.
/// </summary>
public class ProjectileScript : MonoBehaviour
{
    private static readonly Vector3 s_gravity = new Vector3(0f, -9.81f, 0f);

    private Vector3 m_velocity;
    private float m_timeLeft;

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
        m_timeLeft = time;
        m_velocity = CalculateVelocity(transform.position, aimPoint, time);
        transform.rotation = Quaternion.LookRotation(m_velocity);
    }

    private void Update()
    {
        float dt = Mathf.Min(Time.deltaTime, m_timeLeft);
        transform.position += m_velocity * dt + s_gravity * (0.5f * dt * dt);
        m_velocity += s_gravity * dt;
        m_timeLeft -= dt;

        if (m_timeLeft <= 0f)
        {
            Owner.Finish(this);
        }
        else
        {
            transform.rotation = Quaternion.LookRotation(m_velocity);
        }
    }
}
