/*
 * Shows or hides the locking and aiming markers according to the battle state. In Start, the whole
 * object turns itself off unless the HUD level is Full. The state handler then ignores changes
 * while the object is inactive. Locking and LockingResult show only the locking marker, and
 * PreCombat shows both. Combat shows both only for the Original and Mechanic_C6 mechanic types and
 * hides them otherwise. Idle, PreLock, death and end states hide both.
 */
using UnityEngine;
using Battle;
using BattleConstants = Battle.BattleConstants;

public class SightsHUD : MonoBehaviour
{
	[SerializeField]
	private BattleHUDConnector m_HUDConnector;

	// required data
	private BattleGameAB m_game;


	// UI Elements
	[SerializeField]
	private GameObject m_locking;

	[SerializeField]
	private GameObject m_aiming;

	private void Awake()
	{
		m_game = m_HUDConnector.BattleController;

        if ( m_game != null )
        {
            // Subscribed in Awake and removed in OnDestroy, so state changes arriving before Start
            // still reach the handler.
            m_game.OnStateChange += HandleM_stateOnStateChange;
        }
	}

	private void OnDestroy()
	{
        if ( m_game != null )
        {
		    m_game.OnStateChange -= HandleM_stateOnStateChange;
        }
	}

	private void Start()
	{
		if ( FeatureSelector.HudLevel != FeatureSelector.FeatureLevel.Full )
		{
			gameObject.SetActive( false );
		}
	}

	private void HandleM_stateOnStateChange(Battle.BattleConstants.BattleState nextState)
	{
		// ignore the HUD commands if the HUD isn't turned on
		if( !gameObject.activeSelf )
		{
			// States ignored while inactive are not replayed, so the markers keep whatever they
			// last had if the object is later re-enabled.
			return;
		}

		// enable/disable the hud elements based on the states
		switch ( nextState )
		{
			case BattleConstants.BattleState.Idle:
			case BattleConstants.BattleState.PreLock:

				m_locking.SetActive( false );
				m_aiming.SetActive( false );

				break;

			case BattleConstants.BattleState.Locking:
			case BattleConstants.BattleState.LockingResult:

				m_locking.SetActive( true );
				m_aiming.SetActive( false );

				break;

			case BattleConstants.BattleState.PreCombat:

				m_locking.SetActive( true );
				m_aiming.SetActive( true );

				break;
			
			case BattleConstants.BattleState.Combat:

            	// don't show the marker in combat (due to lock on shifting the target)
				if ( BattleMechanic.MechanicType == BattleMechanicType.Original || BattleMechanic.MechanicType == BattleMechanicType.Mechanic_C6 )
				{
					m_locking.SetActive( true );
					m_aiming.SetActive( true );
				}
				else
				{
					m_locking.SetActive( false );
					m_aiming.SetActive( false );
				}

				break;

			case BattleConstants.BattleState.PlayerDead:
			case BattleConstants.BattleState.TargetDead:
			case BattleConstants.BattleState.Victory:
			case BattleConstants.BattleState.Defeat:

				m_locking.SetActive( false );
				m_aiming.SetActive( false );

				break;
		}
	}
}
