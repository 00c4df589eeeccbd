using UnityEngine;

/// <summary>
/// Measures the current session in seconds of real time, leaving out the time the app was paused.
/// </summary>
public class SessionTimer : MonoSingleton<SessionTimer>
{
    private float m_sessionStart;
    private float m_pausedAt = -1f;
    private float m_pausedTime;

    public override void Init()
    {
        base.Init();
        m_sessionStart = Time.realtimeSinceStartup;
        m_pausedAt = -1f;
        m_pausedTime = 0f;
    }

    void OnApplicationPause(bool pause)
    {
        if (pause && m_pausedAt < 0f)
        {
            m_pausedAt = Time.realtimeSinceStartup;
        }
        else if (!pause && m_pausedAt >= 0f)
        {
            m_pausedTime += Time.realtimeSinceStartup - m_pausedAt;
            m_pausedAt = -1f;
        }
    }

    public float GetTotalSessionTime()
    {
        float now = m_pausedAt >= 0f ? m_pausedAt : Time.realtimeSinceStartup;
        return now - m_sessionStart - m_pausedTime;
    }
}
