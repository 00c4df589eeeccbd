/*
 * Each frame, places the perfect, good and poor markers along the line from m_start to m_end using
 * the ranges of the AimBar_BB that RadialAimingUI assigns. Until AimBar is set, the markers stay
 * where they are.
 */
using UnityEngine;

public class RadialMarkersUI : MonoBehaviour {

    [SerializeField]
    private Transform m_start;

    [SerializeField]
    private Transform m_end;

    [SerializeField]
    private Transform m_perfectMarker;

    [SerializeField]
    private Transform m_goodMarker;

    [SerializeField]
    private Transform m_poorMarker;

    public AimBar_BB AimBar { get; set; }

    public Transform PerfectMarker
    {
        get
        {
            return m_perfectMarker;
        }
    }

    protected Transform GoodMarker
    {
        get
        {
            return m_goodMarker;
        }
    }

    protected Transform PoorMarker
    {
        get
        {
            return m_poorMarker;
        }
    }

	private void Start () {
	}

    protected virtual void Update () {
        if (AimBar != null) {
            float maxPercentage = 1.0f - AimBar.MissRange;
            float maxPerPercentage = AimBar.PerfectRange;
            // The good edge lies between the perfect edge and the miss edge at the GoodPoorSplit
            // fraction. For example, PerfectRange 0.2, MissRange 0.2 and split 0.5 give 0.2 + (0.8
            // − 0.2) × 0.5 = 0.5.
            float maxGoodPercentage = maxPerPercentage + ((maxPercentage - maxPerPercentage) * AimBar.GoodPoorSplit);

            // Each marker is optional, but m_start and m_end must be assigned.
            if (m_perfectMarker != null) {
                m_perfectMarker.position = Vector3.Lerp(m_start.position, m_end.position, maxPerPercentage);
            }

            if (m_goodMarker != null) {
                m_goodMarker.position = Vector3.Lerp(m_start.position, m_end.position, maxGoodPercentage);
            }

            if (m_poorMarker != null) {
                m_poorMarker.position = Vector3.Lerp(m_start.position, m_end.position, maxPercentage);
            }
        }
	}
}
