/*
 * Jitters the transform randomly about a remembered local position, the offset shrinking linearly;
 * Shake starts or restarts the countdown and LateUpdate applies it, restoring the exact position
 * at the end.
 */
using UnityEngine;

/// <summary>
/// Shakes its transform about its resting local position, dying away over the shake time.
/// </summary>
public class CameraShake : MonoBehaviour
{
    [SerializeField] private float m_duration = 0.4f;
    [SerializeField] private float m_magnitude = 0.3f;

    private Vector3 m_restPosition;
    private float m_timer;

    private void Awake()
    {
        m_restPosition = transform.localPosition;
    }

    public void Shake()
    {
        if (m_timer <= 0f)
        {
            // Rest position is re-read only when idle, since mid-shake localPosition carries an
            // offset.
            m_restPosition = transform.localPosition;
        }
        m_timer = m_duration;
    }

    private void LateUpdate()
    {
        if (m_timer <= 0f)
        {
            return;
        }

        m_timer -= Time.deltaTime;
        if (m_timer <= 0f)
        {
            transform.localPosition = m_restPosition;
        }
        else
        {
            // With magnitude 0.3, duration 0.4 and timer 0.2, strength is 0.15, so each axis moves
            // at most 0.15.
            float strength = m_magnitude * m_timer / m_duration;
            transform.localPosition = m_restPosition + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)) * strength;
        }
    }
}
