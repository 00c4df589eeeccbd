/*
 * Holds a reload meter's progress from 0 to 1 and its knock-back state; nothing here draws it.
 * IncreasePositionBy is called repeatedly to fill the meter, KnockBack pushes the position back
 * and starts a delay during which increase calls only count that delay down, and ReadyToFire
 * reports a full meter. LockBonusPosition is cleared whenever the position falls below it. Reset
 * only raises OnReset for listeners.
 */
using UnityEngine;
using System;

public class BattleReloadBar : MonoBehaviour
{
	[SerializeField]
	bool m_skipReloadPhase = false;
	
	private float m_reloadPosition = 0f;
	private float m_knockBackFadeTime = 1.5f;
	private float m_knockedBackFrom = 0f;
	private float m_reloadDelay = 0f;
	private float m_lockBonusPosition = 0f;
	private bool m_isReadyForCombat = false;
	
	#region Events
	
	public Action<BattleReloadBar> OnReset;
	
	#endregion // Events
	
	#region Public_Properties
	public virtual float ReloadDelay { get { return m_reloadDelay; } }	
	public virtual float ReloadPosition { get { return m_reloadPosition; } private set { m_reloadPosition = value; } }
	
	/// <summary>
	/// Exact equality is reachable because Mathf.Clamp01 returns exactly 1.0; SetPosition does not
	/// clamp, so a value just under 1 set there does not count as ready.
	/// </summary>
	public virtual bool ReadyToFire() { if (ReloadPosition == 1.0f || m_skipReloadPhase) { return true; } return false; }
	
	public virtual bool IsKnockedBack { get; set; }
	public virtual float KnockedBackFrom { get { return m_knockedBackFrom; }  set { m_knockedBackFrom = value; } }
	public virtual float KnockBackDelay { get { return m_knockBackFadeTime; } }
	public virtual float LockBonusPosition { get { return m_lockBonusPosition; } set { m_lockBonusPosition = value; } }
	
	public virtual bool IsReadyForCombat { get { return m_isReadyForCombat; } set { m_isReadyForCombat = value; } }
	
	#endregion // Public_Properties
	
	#region Unity_Overrides
	
	void Awake()
	{
		m_knockedBackFrom = 0.0f;
		m_reloadDelay = 0.0f;
		IsKnockedBack = false;
		m_isReadyForCombat = false;
	}
	#endregion // Unity_Overrides
	
	#region Public_Functions
	public virtual void Reset()
	{
		if(OnReset != null)
			OnReset(this);
	}
	
	public virtual void Show()
	{
		SetActive(true);
	}
	
	public virtual void Hide()
	{
		SetActive(false);
	}
	
	/// <summary>
	/// Hiding clears the knock-back flag but leaves any remaining reload delay in place.
	/// </summary>
	public virtual void SetActive(bool active)
	{
		gameObject.SetActive(active);
		if (!active)
		{
			IsKnockedBack = false;
		}
	}
	
	
	public virtual void SetPosition(float n)
	{
		ReloadPosition = n;

		// reset the lockbonusposition if we're going backwards
		if (ReloadPosition < m_lockBonusPosition)
		{
			m_lockBonusPosition = 0f;
		}
	}
	
	public virtual void IncreasePositionBy(float inc)
	{
		if (m_skipReloadPhase)
		{
			ReloadPosition = 1.0f;
		}
		else
		{
			// While the delay is positive the inc passed in is discarded and the delay counts down
			// by frame time. A 1.5 s delay at 60 fps swallows about 90 calls.
			if (m_reloadDelay <= 0.0f)
			{
				ReloadPosition += inc;
				ReloadPosition = Mathf.Clamp01(ReloadPosition);
				
				// The knock-back flag clears on the first call that actually refills the meter
				// after the delay.
				if (IsKnockedBack)
				{
					IsKnockedBack = false;
				}
			}
			else
			{
				m_reloadDelay -= Time.deltaTime;
			}
		}
	}
	
	public virtual void DecreasePositionBy(float dec)
	{
		ReloadPosition -= dec;
		ReloadPosition = Mathf.Clamp01(ReloadPosition);

		// reset the lockbonusposition if we're going backwards
		if (ReloadPosition < m_lockBonusPosition)
		{
			m_lockBonusPosition = 0f;
		}
	}
	
	public void KnockBack(float dec, float reloadDelay)
	{
		// The starting position is recorded before the decrease so KnockedBackFrom holds the
		// pre-hit value.
		m_knockedBackFrom = ReloadPosition;
		IsKnockedBack = true;
		// The fade time and the delay share one value, so KnockBackDelay reports the length of the
		// last knock-back.
		m_knockBackFadeTime = reloadDelay;
		m_reloadDelay = reloadDelay;
		
		DecreasePositionBy(dec);
	}
	
	#endregion // Public_Functions
}
