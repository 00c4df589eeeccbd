/*
 * Keeps a HUD element from going below a lower screen limit in x and/or y, with limits in 1024×768
 * design units scaled to the HUD camera's pixels. Each frame it works out where the starting local
 * position would land and clamps that screen point. It then moves there directly or smoothly. With
 * EnforceLimit off it returns to the start local position. DoUpdate runs first as a hook for
 * subclasses.
 */
using UnityEngine;

public class UIPositionClamper : MonoBehaviour
{
    const float c_designedWidth = 1024.0f;
    const float c_designedHeight = 768.0f;

    [SerializeField]
    private Camera m_hudCam;

    [SerializeField]
    private bool m_limitX;
    [SerializeField]
    private bool m_limitY;
    [SerializeField]
    private GameObject m_relativeTo;

    [SerializeField]
    private Vector2 m_limitOffset = Vector2.zero;

    /// <summary>
    /// Captured in Awake; all clamping and returning measure from here.
    /// </summary>
    private Vector3 m_startLocalPos;

    private float m_lastTime;

    public bool EnforceLimit;
    public bool SmoothMovement;

    public GameObject RelativeTo
    {
        get{ return m_relativeTo;}
        set{ m_relativeTo = value;}
    }

    public Vector3 LimitOffset
    {
        get { return m_limitOffset; }
        set { m_limitOffset = value; }
    }

    void Awake()
    {
        m_startLocalPos = transform.localPosition;
        m_lastTime = Time.realtimeSinceStartup;
    }

    // Update is called once per frame
    void Update()
    {
        DoUpdate();

        // Real time is used so movement continues when the time scale is zero; the step is held
        // between 0.01 and 0.2 seconds to avoid jumps after a stall.
        float deltaTime = Mathf.Clamp(Time.realtimeSinceStartup - m_lastTime, 0.01f, 0.2f);
        m_lastTime = Time.realtimeSinceStartup;

        if (EnforceLimit)
        {
            // Save original position, which is anchored to a percentage of the HUD camera
            Vector3 anchoredPos = transform.position;

            // Reset position to original local position. This is based off the target anchor position.
            transform.localPosition = m_startLocalPos;

            // Get the position of the target on screen
            Vector3 currentPos = m_hudCam.WorldToScreenPoint(transform.position);
            Vector3 screenPos = currentPos;
            Vector3 limitVal = m_limitOffset;
            if(m_relativeTo != null)
            {
                limitVal.x += m_relativeTo.transform.localPosition.x;
                limitVal.y += m_relativeTo.transform.localPosition.y;
            }

            // Design units to pixels: a limit x of 100 on a 2048-pixel-wide camera becomes 200.
            limitVal.x *= m_hudCam.pixelWidth / c_designedWidth;
            limitVal.y *= m_hudCam.pixelHeight / c_designedHeight;

            // Only the lower bound is enforced; a point already above the limit keeps its place.
            if (m_limitX && currentPos.x < limitVal.x)
            {
                screenPos.x = limitVal.x;
            }
            if (m_limitY && currentPos.y < limitVal.y)
            {
                screenPos.y = limitVal.y;
            }

            screenPos = m_hudCam.ScreenToWorldPoint(screenPos);

			// Restored before moving so smoothing starts from where the element actually was, not
			// from the start position.
			transform.position = anchoredPos;

			if(SmoothMovement)
			{
				Vector3 finalPos = Vector3.zero;
				// Moves at most 100 world units per second toward the clamped point.
				finalPos.x = Mathf.MoveTowards(transform.position.x, screenPos.x, 100.0f * deltaTime);
				finalPos.y = Mathf.MoveTowards(transform.position.y, screenPos.y, 100.0f * deltaTime);
				transform.position = finalPos;
			}
			else
			{
				transform.position = screenPos;
			}
        }
        else
        {
            if(SmoothMovement)
            {
                // Smoothly move towards start position
                Vector3 pos = transform.localPosition;
                pos.x = Mathf.MoveTowards(pos.x, m_startLocalPos.x, 150.0f * deltaTime);
                pos.y = Mathf.MoveTowards(pos.y, m_startLocalPos.y, 150.0f * deltaTime);
                transform.localPosition = pos;
            }
            else
            {
                transform.localPosition = m_startLocalPos;
            }
        }
    }

    virtual public void DoUpdate() { }
}
