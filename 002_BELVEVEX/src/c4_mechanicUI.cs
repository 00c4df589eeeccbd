/*
 * Singleton holder that exposes the scene's power bar, reload display and impact-zone object
 * through read-only properties.
 */
using UnityEngine;
using Battle;

public class c4_mechanicUI : MonoSingleton<c4_mechanicUI> {
	
	[SerializeField]
	private c4_power_bar m_powerBar;

	public c4_power_bar PowerBar { get { return m_powerBar; } }

	[SerializeField]
	private c4_reload m_reloadBar = null;
	
	public c4_reload ReloadBar { get { return m_reloadBar; } }
	
	[SerializeField]
	private GameObject m_impactZone = null;
	
	public GameObject ImpactZone { get { return m_impactZone; } }
}
