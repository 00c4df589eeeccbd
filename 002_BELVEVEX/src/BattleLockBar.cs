/*
 * Shows lock-on progress as a row of sprite segments tinted along a colour gradient, with an
 * optional background sprite, an optional "locked on" label and an optional radial material. Start
 * builds one gradient colour per segment, Init resets the amount and sets the lock threshold, and
 * SetLockedAmount repaints everything on each call. Show and Hide switch the root panel and always
 * hide the label, so only SetLockedAmount can reveal it again.
 */
using UnityEngine;

public class BattleLockBar : MonoBehaviour
{
	[SerializeField]
	private UIPanel m_root = null;

	[SerializeField] private UISlicedSprite m_lockTextBG;
	
	[SerializeField]
	private UISprite[] m_lockSegments = null;
	[SerializeField] private Color[] m_lockSegmentColours = null;

	[SerializeField]
	private UILabel m_lockedOnText = null;
	
	[SerializeField]
	private Material m_lockRadialMaterial = null;
	
	[SerializeField]
	private Color m_lockSegmentMinColour = Color.black;
	
	[SerializeField]
	private Color m_lockSegementMaxColour = Color.black;
	
	[SerializeField]
	private Color m_defaultColour = Color.black;

	#region Unity_Overrides
	public void Start()
	{
		// Start replaces any serialized colours with a gradient sized to the segment array. With 4
		// segments the increment is 0.25 and the lerp factors are 0, 0.25, 0.5 and 0.75, so the
		// last segment never reaches the max colour exactly.
		m_lockSegmentColours = new Color[m_lockSegments.Length];
		
		float colour = 0.0f;
		float increment = 1.0f / m_lockSegments.Length;
		for (int i = 0; i < m_lockSegments.Length; ++i)
		{
			m_lockSegmentColours[i] = Color.Lerp(m_lockSegmentMinColour, m_lockSegementMaxColour, colour);
			colour += increment;
		}
	}
	#endregion

	#region Public_Functions
	public void Show()
	{
		SetActive(true);
	}
	
	public void Hide()
	{
		SetActive(false);
	}
	
	#endregion //Public_Functions

	#region Private_Functions
	void SetActive(bool active)
	{
		m_root.gameObject.SetActive(active);
		
		if (m_lockedOnText != null)
		{
			// The label is hidden whether the bar is shown or hidden; only SetLockedAmount turns
			// it back on.
			m_lockedOnText.gameObject.SetActive(false);
		}
	}
	#endregion //Private_Functions

	#region Public_Properties
	public float LockAmount { get; private set; }
	public float LockRequired { get; private set; }
	#endregion //Public_Properties

	public void Init(BattleSettings settings, PlayerTank playerSettings)
	{
		LockAmount = 0.0f;
		// Lock counts as achieved once LockAmount reaches 0.8.
		LockRequired = 0.80f;
	}
	
	public void SetLockedAmount(float normalized)
	{
		LockAmount = normalized;
		
		// Scaling by Length + 1 lights every segment before the amount reaches 1. With 4 segments,
		// 0.5 gives floor(2.5) = 2 lit, and 0.8 gives floor(4.0) = 4, so all are lit at the lock
		// threshold.
		int litSegments = Mathf.FloorToInt((m_lockSegments.Length + 1) * LockAmount);
		for (int i = 0; i < m_lockSegments.Length; i++)
		{
			m_lockSegments[i].color = (i < litSegments) ? m_lockSegmentColours[i] : m_defaultColour;
		}
		
		if (LockAmount >= (LockRequired)
			&& m_lockTextBG != null)
		{
			// When locked, the background takes the last gradient colour, matching the brightest
			// segment.
			m_lockTextBG.color = m_lockSegmentColours[m_lockSegmentColours.Length-1];
		}
		else if (m_lockTextBG != null)
		{
			m_lockTextBG.color = m_defaultColour;
		}

		if (m_lockedOnText != null)
		{
			m_lockedOnText.gameObject.SetActive(LockAmount >= LockRequired);
		}
		
		if (m_lockRadialMaterial != null)
		{
			// _Size runs opposite to progress: 0.25 lock sets 0.75 and full lock sets 0.
			m_lockRadialMaterial.SetFloat("_Size", 1.0f - normalized);
		}
	}
}
