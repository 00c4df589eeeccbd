/*
 * Radial reload bar that toggles its filled and empty halves together. It shows a reloading label
 * until the reload position reaches 1.
 */
using UnityEngine;

public class c7_reloaderUI : RadialReloadBarUI
{
	[SerializeField]
	private RadialSprite m_emptyRadialSpriteLeft = null;
	[SerializeField]
	private RadialSprite m_emptyRadialSpriteRight = null;

	[SerializeField]
	private GameObject m_reloadingTextRoot = null;

	public bool IsActive
	{
		set
		{
			this.RadialSpriteLeft.gameObject.SetActive(value);
			this.RadialSpriteRight.gameObject.SetActive(value);

			m_emptyRadialSpriteLeft.gameObject.SetActive(value);
			m_emptyRadialSpriteRight.gameObject.SetActive(value);
		}
	}

	public override void Reset(bool bonus)
	{
		base.Reset(bonus);

		// Redraws the bar straight after a reset, using the base's ReloadBar.
		this.UpdateBar(this.ReloadBar);
	}

	public override void UpdateBar(BattleReloadBar reloader)
	{
		base.UpdateBar(reloader);

		if (m_reloadingTextRoot != null)
		{
			m_reloadingTextRoot.SetActive(reloader.ReloadPosition < 1.0f ? true : false);
		}
	}
}
