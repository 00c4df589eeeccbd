/*
 * Sizes three radial rings between the minimum and maximum radius. The aim ring follows the
 * cursor, and the perfect and good rings mark the edges of those ranges.
 */
using UnityEngine;

/// <summary>
/// c2 aiming ui.
/// </summary>
public class c2_aimingUI : MonoBehaviour {

    [SerializeField]
    private RadialSprite m_aimRing;

    [SerializeField]
    private RadialSprite m_perfectRing;

    [SerializeField]
    private RadialSprite m_goodRing;

    [SerializeField]
    private float m_minRadius = 10.0f;

    [SerializeField]
    private float m_maxRadius = 150.0f;

    private AimBar_BB m_aimBar;

    private void Start() {
        m_aimBar = FindObjectOfType(typeof(AimBar_BB)) as AimBar_BB;
    }

    /// <summary>
    /// Update does not check m_aimBar, so the scene must contain an AimBar_BB when Start runs.
    /// </summary>
    private void Update() {

        float maxPercentage = 1.0f - m_aimBar.MissRange;

        float maxPerPercentage = m_aimBar.PerfectRange;
        // The good edge uses the same split as RadialMarkersUI; PerfectRange 0.2, MissRange 0.2
        // and split 0.5 give 0.5, or a radius of 10 + 0.5 × 140 = 80 with the default radii.
        float maxGoodPercentage = maxPerPercentage + ((maxPercentage - maxPerPercentage) * m_aimBar.GoodPoorSplit);

        m_aimRing.Radius = Mathf.Lerp(m_minRadius, m_maxRadius, Mathf.Abs(m_aimBar.CursorPosition));

        m_perfectRing.Radius = Mathf.Lerp(m_minRadius, m_maxRadius, maxPerPercentage);
        m_goodRing.Radius = Mathf.Lerp(m_minRadius, m_maxRadius, maxGoodPercentage);
    }
}
