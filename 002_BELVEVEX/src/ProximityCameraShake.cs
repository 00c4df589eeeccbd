using UnityEngine;

/// <summary>
/// A terrain object that shakes the camera once each time the player tank comes within range.
/// </summary>
public class ProximityCameraShake : MonoBehaviour
{
    [SerializeField] private CameraShake m_shake;
    [SerializeField] private float m_range = 10f;

    private bool m_inRange;

    public Transform Tank { get; set; }

    private void Update()
    {
        if (Tank == null)
        {
            return;
        }

        bool inRange = (Tank.position - transform.position).magnitude < m_range;
        if (inRange && !m_inRange)
        {
            m_shake.Shake();
        }
        m_inRange = inRange;
    }
}
