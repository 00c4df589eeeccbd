/*
 * Shows reload progress on two pip rows plus a reloading label. It forwards pulse requests to the
 * ReloadPulse on the same object, which is found in Awake.
 */
using UnityEngine;

public class c4_reload : MonoBehaviour {

	[SerializeField]
	private c4_reload_pips m_leftPips;
	
	[SerializeField]
	private c4_reload_pips m_rightPips;
	
	[SerializeField]
	private GameObject m_reloadingText;
	
	private ReloadPulse m_pulser;
	
	private void Awake()
	{
		m_pulser = this.GetComponent<ReloadPulse>();
	}

	public float ReloadPosition {
		set {
			m_leftPips.Position = value;
			m_rightPips.Position = value;

			m_reloadingText.gameObject.SetActive(value < 1.0f ? true : false);
		}
	}

	public bool Reloading {
		get { return m_pulser.Reloading; }
		set { m_pulser.Reloading = value; }
	}

	/// <summary>
	/// Pulse and Constant do nothing when no ReloadPulse is attached.
	/// </summary>
	public void Pulse()
	{
		if (m_pulser != null)
			m_pulser.Pulse();
	}

	public void Constant()
	{
		if (m_pulser != null)
			m_pulser.Constant();
	}
}
