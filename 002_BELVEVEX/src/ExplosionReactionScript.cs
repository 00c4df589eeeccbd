using UnityEngine;

/// <summary>
/// A level object that is pushed away by explosions within its range, harder the closer they are.
/// </summary>
public class ExplosionReactionScript : MonoBehaviour
{
    [SerializeField] private float m_range = 20f;
    [SerializeField] private float m_force = 500f;

    public void Explosion(Vector3 position)
    {
        Vector3 away = transform.position - position;
        float distance = away.magnitude;
        if (distance >= m_range || rigidbody == null)
        {
            return;
        }

        float falloff = 1f - distance / m_range;
        rigidbody.AddForceAtPosition(away.normalized * m_force * falloff, position, ForceMode.Impulse);
    }
}
