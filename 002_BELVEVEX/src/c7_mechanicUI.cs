/*
 * Singleton that shows or hides the moving HUD root, the radial reload bar and the radial aiming
 * UI in response to battle and tank state events. The root starts hidden, is shown in PreCombat
 * and Combat, and is forced hidden every frame while the kill camera is enabled. Event
 * subscriptions happen only if a BattleGameAB instance exists at Start.
 */
using UnityEngine;
using Battle;

public class c7_mechanicUI : MonoSingleton<c7_mechanicUI> 
{
	[SerializeField]
	private TrackTarget m_movingRoot = null;
	
	[SerializeField]
	private c7_reloaderUI m_reloadBarUI = null;

	[SerializeField]
	private RadialAimingUI m_aimingUI = null;

	private BattleGameAB m_game = null;
	private BattleMechanic m_tankUnit = null;
	private KillCamera m_killCamera = null;

	private void Start()
	{
		m_game = BattleGameAB.Instance;
		if (m_game != null)
		{
			m_tankUnit = m_game.PlayerTankUnit;
			m_game.OnStateChange += this.GameStateChanged;
			m_tankUnit.OnStateChange += TankStateChanged;
		}

		if (Camera.main != null)
			m_killCamera = Camera.main.GetComponent<KillCamera>();

		this.Reset();
	}

	private void Reset()
	{
		m_movingRoot.gameObject.SetActive(false);
	}

	private void Update()
	{
		if (m_killCamera != null && m_killCamera.enabled)
		{
			m_movingRoot.gameObject.SetActive(false);
			return;
		}
	}

	private void GameStateChanged(BattleConstants.BattleState state)
	{
		switch(state)
		{
		case BattleConstants.BattleState.PreCombat:
		case BattleConstants.BattleState.Combat:

			m_movingRoot.gameObject.SetActive(true);

			break;

		default:
			m_movingRoot.gameObject.SetActive(false);
			break;
		}
	}

	private void TankStateChanged(TankState state)
	{
		switch(state)
		{
		case TankState.BonusCharge:
		case TankState.Reloading:
			{
				m_movingRoot.gameObject.SetActive(true);
				m_reloadBarUI.IsActive = true;
				m_aimingUI.gameObject.SetActive(false);
				break;
			}
		// Aiming swaps the reload bar for the aiming UI without touching the moving root.
		case TankState.Aiming:
			m_reloadBarUI.IsActive = false;
			m_aimingUI.gameObject.SetActive(true);

			break;
		// WaitingForReset hides the root and the reload bar but still enables the aiming UI.
		case TankState.WaitingForReset:
			{
				m_movingRoot.gameObject.SetActive(false);
				m_reloadBarUI.IsActive = false;
				m_aimingUI.gameObject.SetActive(true);
				break;
			}
		// Other tank states hide only the aiming UI.
		default:
			m_aimingUI.gameObject.SetActive(false);
			break;
		}
	}
}
