/*
 * Singleton holding the power bar and reload bar, so other code can reach both through its
 * instance.
 */
using UnityEngine;

public class c5_mechanicUI : MonoSingleton<c5_mechanicUI> {
	[SerializeField]
	private c5_powerbarUI m_powerBar;
	[SerializeField]
	private c5_reloadbarUI m_reloadBar;

	public c5_powerbarUI PowerBar
	{
		get
		{
			return this.m_powerBar;
		}
	}

	public c5_reloadbarUI ReloadBar
	{
		get
		{
			return this.m_reloadBar;
		}
	}
}
