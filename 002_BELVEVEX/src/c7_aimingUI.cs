/*
 * Targeting HUD variant that finds its lock and countdown widgets lazily among the HUD connector's
 * children, inactive ones included, and treats LockingResult as a locking state. Start hands the
 * countdown's parent transform to c7_aimTargetsUI so it can be moved over the target.
 */
using UnityEngine;
using Battle;

public class c7_aimingUI : TargetingHUD
{
	protected override AcquiredLockUI AcquiredLock
	{
		get 
		{
			if (m_acquiredLockUI == null)
			{
				AcquiredLockUI[] locks = m_HUDConnector.GetComponentsInChildren<AcquiredLockUI>(true);
				// Takes the first match; an empty result throws here.
				m_acquiredLockUI = locks[0];
			}
			return m_acquiredLockUI;
		}
	}

	protected override CountDownUI CountDown
	{
		get
		{
			if (m_countDownUI == null)
			{
				CountDownUI[] locks = m_HUDConnector.GetComponentsInChildren<CountDownUI>(true);
				m_countDownUI = locks[0];
			}
			return m_countDownUI;
		}
	}

	[SerializeField]
	private TrackTarget m_reloadRadialTracker;

	private c7_aimTargetsUI m_aimTargetsUI;

	protected override void Start()
	{
		base.Start();
		m_aimTargetsUI = m_aimingUI as c7_aimTargetsUI;
		m_aimTargetsUI.CountDownTransform = this.CountDown.transform.parent;
	}

	protected override bool IsLocking(BattleConstants.BattleState nextState)
	{
		return nextState == BattleConstants.BattleState.LockingResult || base.IsLocking(nextState);
	}

	protected override void OnBattleStateChanged(BattleConstants.BattleState nextState)
	{
		switch(nextState)
		{
		// The reload radial tracker runs only during LockingResult and is switched before the base
		// handling.
		case BattleConstants.BattleState.LockingResult:
			m_reloadRadialTracker.enabled = true;
			break;
		default:
			m_reloadRadialTracker.enabled = false;
			break;
		}

		base.OnBattleStateChanged(nextState);
	}
}
