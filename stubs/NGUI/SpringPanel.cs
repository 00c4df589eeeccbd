// Stand-in for NGUI's SpringPanel, written from the game's calls: eases a panel to a target position, shifting
// its clip window the other way so the content moves, then calls onFinished.
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
    public delegate void OnFinished();

    internal Vector3 m_target;
    internal float m_strength = 10f;
    internal OnFinished m_onFinished;

    internal static SpringPanel Begin(GameObject go, Vector3 target, float strength)
    {
        SpringPanel spring = go.GetComponent<SpringPanel>();
        if (spring == null)
            spring = go.AddComponent<SpringPanel>();
        spring.m_target = target;
        spring.m_strength = strength;
        spring.m_onFinished = null;
        spring.enabled = true;
        return spring;
    }

    void Update()
    {
        Vector3 before = transform.localPosition;
        Vector3 after = Vector3.Lerp(before, m_target, 1f - (float)System.Math.Exp(-m_strength * Time.deltaTime));
        bool arrived = (m_target - after).magnitude < 0.01f;
        if (arrived)
            after = m_target;
        transform.localPosition = after;
        UIPanel panel = GetComponent<UIPanel>();
        if (panel != null)
        {
            Vector4 clip = panel.clipRange;
            clip.x -= after.x - before.x;
            clip.y -= after.y - before.y;
            panel.clipRange = clip;
        }
        if (arrived)
        {
            enabled = false;
            if (m_onFinished != null)
                m_onFinished();
        }
    }
}
