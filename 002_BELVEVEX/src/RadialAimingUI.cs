/*
 * Resizes a radial ring to follow the aim cursor and gives the scene's AimBar_BB to every child
 * RadialMarkersUI.
 */
using UnityEngine;

public class RadialAimingUI : MonoBehaviour {

    [SerializeField]
    private RadialSprite m_ring;

    private RadialMarkersUI[] m_markers;

    [SerializeField]
    private float m_maxRadius = 180.0f;

    [SerializeField]
    private float m_minRadius = 10.0f;

    private AimBar_BB m_aimBar;

	private void Start () {
        m_markers = GetComponentsInChildren<RadialMarkersUI>();
        m_aimBar = FindObjectOfType(typeof(AimBar_BB)) as AimBar_BB;

        foreach (RadialMarkersUI marker in m_markers) {
            marker.AimBar = m_aimBar;
        }
	}

	private void Update () {
        if (m_aimBar != null) {

            // Uses the cursor's distance from zero; for example, a cursor of -0.5 with default
            // radii gives 10 + 0.5 × 170 = 95.
            m_ring.Radius = Mathf.Lerp(m_minRadius, m_maxRadius, Mathf.Abs(m_aimBar.CursorPosition));
        }
	}
}
