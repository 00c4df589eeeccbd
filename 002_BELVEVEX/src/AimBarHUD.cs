/*
 * Shows the oscillating aim bar and feeds it from the player tank while the battle is in its
 * firing phase. Start subscribes to the battle controller's state-change event, and OnDestroy
 * removes that subscription. The handler sets m_firing and adjusts the backdrop alpha and the
 * power glow from the battle state and the player tank's state. Each frame, Update copies region
 * sizes, charge and cursor position from the tank's AimBar_BB to the UI while m_firing is set and
 * no kill camera is enabled, and otherwise hides the bar.
 */
using UnityEngine;

public class AimBarHUD : MonoBehaviour {
	
	[SerializeField] private BattleHUDConnector m_HUDConnector;
	private BattleGameAB m_game;
	private AimBar_BB m_aimBarBB;
	[SerializeField] private OscillatingAimBarUI m_aimBarUI;
	[SerializeField] private AlphaDropBack m_alphaDropBack;
	
	private KillCamera m_killCamera;
	
	private bool m_firing;
	
	// Use this for initialization
	public void Start () 
	{
		// The HUD connector must already hold its BattleController here; m_game is also the null
		// guard OnDestroy relies on.
		m_game = m_HUDConnector.BattleController;
		m_game.OnStateChange += HandleM_battleStateOnStateChange;
		// Stays null if the main camera has no KillCamera, which Update treats the same as a
		// disabled kill camera.
		m_killCamera = Camera.main.GetComponent<KillCamera>();
	}

	private void OnDestroy()
	{
		if(m_game != null)
		{
			m_game.OnStateChange -= HandleM_battleStateOnStateChange;
		}
	}
	
	/// <summary>
	/// A battle state with no case here leaves m_firing as it was.
	/// </summary>
	private void HandleM_battleStateOnStateChange (Battle.BattleConstants.BattleState nextState)
	{
		switch(nextState)
		{
		case  Battle.BattleConstants.BattleState.Idle:
		case  Battle.BattleConstants.BattleState.PreLock:
		case  Battle.BattleConstants.BattleState.Locking:
		case  Battle.BattleConstants.BattleState.LockingResult:
				m_firing = false;
			break;
		case  Battle.BattleConstants.BattleState.PreCombat:
				m_alphaDropBack.KnockBack();
				m_firing = true;
			break;
		case Battle.BattleConstants.BattleState.Combat:
				UpdateElements();
			break;
		case  Battle.BattleConstants.BattleState.PlayerDead:
		case 	Battle.BattleConstants.BattleState.TargetDead:
		case 	Battle.BattleConstants.BattleState.Victory:
		case 	Battle.BattleConstants.BattleState.Defeat:
				m_firing = false;
			break;			
		}	
	}	
	
	/// <summary>
	/// Runs once on entering Combat, so it acts on the tank state at that moment only; any other
	/// tank state leaves m_firing and the glow unchanged.
	/// </summary>
	private void UpdateElements()
	{
		switch(BattleGameAB.Instance.PlayerTankUnit.State)
		{
		case TankState.Reloading:
		case TankState.PreAiming:
			m_alphaDropBack.KnockBack();
			m_firing = true;
			break;
		
		case TankState.Aiming:
			m_aimBarUI.FillUpPowerGlow = true;
			m_alphaDropBack.RestoreAlpha();
			m_firing = true;
			break;		
			
		case TankState.Firing:
			m_aimBarUI.FillUpPowerGlow = false;
			m_firing = true;
			break;			
			
		}
	}
	
	
	// Update is called once per frame
	public void Update () 
	{
		if(
			m_firing &&
			(m_killCamera == null || !m_killCamera.enabled)
			)
		{
			if(m_aimBarBB == null)
			{
				// Looked up lazily because the player tank may not exist at Start; until the
				// component is found, this lookup repeats every frame.
				m_aimBarBB = BattleGameAB.Instance.PlayerTankUnit.GetComponent<AimBar_BB>();
			}
			if(m_aimBarUI != null && m_aimBarBB != null)
			{
				if(!m_aimBarUI.gameObject.activeSelf)
					m_aimBarUI.gameObject.SetActive(true);
	
				m_aimBarUI.SetRegions(m_aimBarBB.PerfectRange, m_aimBarBB.MissRange, m_aimBarBB.GoodPoorSplit);
				m_aimBarUI.PowerCharge = m_aimBarBB.BonusAmount;
				// Charge time is read through the HUD connector's controller, while the other
				// values come from the cached AimBar_BB.
				m_aimBarUI.PowerChargeTime = m_HUDConnector.BattleController.ActivePlayerTank.AimSweetSpotIncreaseRate;
				m_aimBarUI.CursorPosition = m_aimBarBB.CursorPosition;
			}
		}
		else
		{
			if( m_aimBarUI != null && m_aimBarUI.gameObject.activeSelf )
				m_aimBarUI.gameObject.SetActive(false);
		}
	}
}
