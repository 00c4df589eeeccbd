/*
 * Extends the charge display with a sprite that shows while charge is below maximum.
 */
using UnityEngine;

public class c7_chargeUI : ChargeUI
{
	[SerializeField]
	private SpriteRenderer m_chargeNotMax;

	[SerializeField]
	private bool m_maxEnabledWhenReloaded = false;

	private BattleReloadBar m_reloadBar;

	protected override void Start()
	{
		base.Start();
		BattleGameAB game = BattleGameAB.Instance;
		if (game != null)
			m_reloadBar = game.PlayerTankUnit.GetComponent<BattleReloadBar>();
	}

	protected override void UpdateCharge(AimBar_BB aimBar)
	{
		base.UpdateCharge(aimBar);

		if (m_chargeNotMax != null)
		{
			// Reduces to: the flag is off, or the reload bar is ready to fire. Even then, the
			// sprite shows only while BonusAmount is below 1.
			bool show = !m_maxEnabledWhenReloaded || 
				(m_maxEnabledWhenReloaded && m_reloadBar.ReadyToFire());

			m_chargeNotMax.gameObject.SetActive(show && aimBar.BonusAmount < 1.0f ? true : false);
		}
	}
}
