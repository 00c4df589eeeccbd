using UnityEngine;

/// <summary>
/// Hint panel whose background width animates between a collapsed and an expanded scale, with one
/// localised label shown only while open.
/// </summary>
public class TutorialPanel : MonoBehaviour
{
    public enum PanelState
    {
        Off,
        Expanding,
        Collapsing,
        Open,
    }

    [SerializeField]
    private int m_smallXScale = 230; // X scale (width) of the background sprite when collapsed
    [SerializeField]
    private int m_largeXScale = 2000; // X scale (width) of the background sprite when expanded

    // The background sprite for our panel
    [SerializeField]
    private UISlicedSprite m_backgroundSprite;

    // our panel lables
    [SerializeField]
    private UILabel m_topLabel;

    // How long should our panel take to expand?
    [SerializeField]
    private float m_secondsToExpand = 1.0f;

    // How long should our panel take to collapse?
    [SerializeField]
    private float m_secondsToCollapse = 1.0f;

    // Called when the panel has collapsed to Off
    public System.Action OnFinished;

    #region Private Fields
    /// <summary>
    /// Real-time frame delta, measured by hand so the animation still runs while Time.timeScale is
    /// zero.
    /// </summary>
    float m_deltaTime;
    float m_lastTime;
    float m_scaleX;
    PanelState m_state;

    string NextTopString { get; set; }
    #endregion

    #region Properties
    public bool Expanded
    {
        get { return m_state == PanelState.Open; }
    }

    public bool Animating
    {
        get { return m_state == PanelState.Collapsing || m_state == PanelState.Expanding; }
    }

    /// <summary>
    /// Clamped to 0.01–0.1 s so a stalled frame cannot jump the animation; at 1 s to expand, the
    /// slowest step is 10% of the width.
    /// </summary>
    public float DeltaTime
    {
        get { return Mathf.Clamp(m_deltaTime, 0.01f, 0.1f); }
    }
    #endregion

    #region MonoBehaviours
    void Awake()
    {
        m_lastTime = Time.realtimeSinceStartup;

        // Set our initial scale based on the settings given to us
        Vector3 scale = m_backgroundSprite.transform.localScale;
        scale.x = m_smallXScale;
        m_backgroundSprite.transform.localScale = scale;
    }
    #endregion

    #region Internal
    /// <summary>
    /// Side effects run before m_state changes, so OnFinished still sees the panel as Collapsing.
    /// </summary>
    void ChangeState(PanelState newState)
    {
        switch (newState)
        {
            case PanelState.Off:
                if (OnFinished != null)
                {
                    OnFinished();
                }
                break;

            case PanelState.Collapsing:
                // Clear our top label when collapsing
                if (m_topLabel != null)
                {
                    m_topLabel.text = string.Empty;
                }
                break;
        }
        m_state = newState;
    }

    void Update()
    {
        switch (m_state)
        {
            case PanelState.Expanding:
                if (Expand())
                {
                    ChangeState(PanelState.Open);
                }
                break;

            case PanelState.Collapsing:
                // The panel has collapsed
                if (Collapse())
                {
                    // If we only needed to collapse because the next panel need a new string, then do that
                    if (!string.IsNullOrEmpty(NextTopString))
                    {
                        ChangeState(PanelState.Expanding);
                    }
                    // If we have no more text to show just turn off
                    else
                    {
                        ChangeState(PanelState.Off);
                    }
                }
                break;

            case PanelState.Open:
                // Set our string keys.
                if (m_topLabel != null)
                {
                    // Re-read every frame while open, so a text change made by Show while already
                    // Open appears without a re-expand.
                    m_topLabel.text = Localiser.Instance.GetString(NextTopString);
                }
                break;

            default:
                break;
        }

        //calculate delta time, as we can use negative time scaling we might get masssive delta time values on the following frame, so work them out manually.
        m_deltaTime = Time.realtimeSinceStartup - m_lastTime;
        m_lastTime = Time.realtimeSinceStartup;
    }
    #endregion

    #region Public API
    public void Hide()
    {
        Show(null);
    }

    /// <summary>
    /// Null or empty collapses and then turns Off; any other ID collapses first only if already
    /// collapsing, otherwise it expands straight away.
    /// </summary>
    public void Show(string topLabelID)
    {
        // Store our next values until we are collapsed
        NextTopString = topLabelID;

        // Cannot show String.Empty
        if (string.IsNullOrEmpty(topLabelID))
        {
            // The panel will collapse, then check if a new text has been set.
            ChangeState(PanelState.Collapsing);
        }
        // Expand our panel to show new text
        else
        {
            ChangeState(PanelState.Expanding);
        }
    }
    #endregion

    #region Animations
    bool Expand()
    {
        // Lerps the width of the background to expand our panel
        Vector3 scale = m_backgroundSprite.transform.localScale;

        // m_scaleX is a 0..1 progress shared by both directions, so reversing mid-animation
        // continues from the current width, e.g. 0.4 gives 230 + 0.4 * 1770 = 938.
        m_scaleX += DeltaTime / m_secondsToExpand;
        m_scaleX = Mathf.Clamp01(m_scaleX);
        scale.x = Mathf.Lerp(m_smallXScale, m_largeXScale, m_scaleX);

        m_backgroundSprite.transform.localScale = scale;

        return m_scaleX >= 1.0f;
    }

    bool Collapse()
    {
        // Lerps the width of the background to collapse our panel
        Vector3 scale = m_backgroundSprite.transform.localScale;

        m_scaleX -= DeltaTime / m_secondsToCollapse;
        m_scaleX = Mathf.Clamp01(m_scaleX);

        scale.x = Mathf.Lerp(m_smallXScale, m_largeXScale, m_scaleX);

        m_backgroundSprite.transform.localScale = scale;

        return m_scaleX <= 0.0f;
    }
    #endregion
}
