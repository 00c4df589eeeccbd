using UnityEngine;

/// <summary>
/// Counts up to a duration; TValue runs 0..1 and is exactly 1 once finished (or before any Start).
/// </summary>
public class Timer
{
    private float m_duration;
    private float m_time;

    public float TValue
    {
        get { return m_duration > 0f ? m_time / m_duration : 1f; }
    }

    public void Start(float duration)
    {
        m_duration = duration;
        m_time = 0f;
    }

    public void Update(float deltaTime)
    {
        m_time = Mathf.Min(m_time + deltaTime, m_duration);
    }
}
