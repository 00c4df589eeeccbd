using UnityEngine;

/// <summary>
/// A Catmull-Rom curve through its control points (world positions), walked by t from 0 at the
/// first point to 1 at the last.
/// </summary>
public class Spline : MonoBehaviour
{
    [SerializeField] private Transform[] m_points;

    public Vector3 getPosition(float t)
    {
        int last = m_points.Length - 1;
        if (last <= 0)
        {
            return m_points[0].position;
        }

        float scaled = Mathf.Clamp01(t) * last;
        int i = Mathf.Min((int)scaled, last - 1);
        float u = scaled - i;

        Vector3 p0 = m_points[Mathf.Max(i - 1, 0)].position;
        Vector3 p1 = m_points[i].position;
        Vector3 p2 = m_points[i + 1].position;
        Vector3 p3 = m_points[Mathf.Min(i + 2, last)].position;

        return 0.5f * ((2f * p1) + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * u * u
                       + (3f * p1 - p0 - 3f * p2 + p3) * u * u * u);
    }
}
