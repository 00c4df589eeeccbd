/*
 * Shows and feeds the player and enemy reload bar UIs during a battle. Battle state changes drive
 * everything. PreCombat turns the bars on, re-arms the bonus charge and hooks the OnReset event of
 * each tank's BattleReloadBar. PlayerDead and TargetDead unhook those events, and the locking and
 * end states hide the bars. Each Update activates both UIs and passes them their mechanics while
 * bars are shown and no kill camera is enabled; otherwise it deactivates them. Only the first
 * player reset after PreCombat asks its UI for the bonus charge.
 */
using UnityEngine;

using BattleConstants = Battle.BattleConstants;

/// <summary>
/// Reload bars are UI sprites that show reload progress
/// </summary>
public class ReloadBarsHUD : MonoBehaviour
{
    [SerializeField]
    private BattleHUDConnector m_HUDConnector;

    [SerializeField]
    private ReloadBar m_playerReloadBarUI;

    [SerializeField]
    private ReloadBar m_enemyReloadBarUI;

    private bool m_showReloadBars;

    private KillCamera m_killCamera;

    // required data
    private BattleGameAB m_game;

    //These are the mechanics
    private BattleReloadBar m_playerReloadBar;
    private BattleReloadBar m_enemyReloadBar;

    private bool m_reloadingReset;
    private bool m_showBonusCharge = true;

    // Use this for initialization
    private void Awake()
    {
        // A main camera without KillCamera leaves m_killCamera null, which Update treats as the
        // kill camera being off.
        m_game = m_HUDConnector.BattleController;
        m_killCamera = Camera.main.GetComponent<KillCamera>();
    }

    private void Start()
    {
        if ( m_game == null )
        {
            // Retries the lookup in case the connector had no controller during Awake; with none,
            // no state changes are heard and the bars stay hidden.
            m_game = m_HUDConnector.BattleController;
        }

        if ( m_game != null )
        {
            m_game.OnStateChange += HandleM_battleStateOnStateChange;
        }
    }

    private void OnDestroy()
    {
        if ( m_game != null )
        {
            m_game.OnStateChange -= HandleM_battleStateOnStateChange;
        }
    }

    private void HandleM_battleStateOnStateChange( BattleConstants.BattleState nextState )
	{
		switch ( nextState )
		{
            case BattleConstants.BattleState.Idle:

                break;

            case BattleConstants.BattleState.PreLock:
            case BattleConstants.BattleState.Locking:
            case BattleConstants.BattleState.LockingResult:

                //Hide the reload bars
                m_showReloadBars = false;

                break;

            case BattleConstants.BattleState.PreCombat:

                m_showReloadBars = true;
                m_showBonusCharge = true;

                // Handlers added here are removed only by ClearReloadBars on PlayerDead or
                // TargetDead, so each PreCombat should be followed by one of those states before
                // the next.
                InitialiseReloadBars();
                break;

            case BattleConstants.BattleState.Combat:

                break;

			case BattleConstants.BattleState.PlayerDead:
			case BattleConstants.BattleState.TargetDead:

                // Only unhooks the reset events; m_showReloadBars stays true, so the bars keep
                // drawing until Victory or Defeat hides them.
                ClearReloadBars();

				break;

            case BattleConstants.BattleState.Victory:
            case BattleConstants.BattleState.Defeat:

                m_showReloadBars = false;

                break;

			default:

				break;
		}
	}

    private void InitialiseReloadBars()
    {
        // The field is assigned even when the tank has no BattleReloadBar, in which case it is
        // null and later handed to UpdateBar as such.
        if ( ( m_playerReloadBar = m_game.PlayerTankUnit.GetComponent<BattleReloadBar>() ) != null )
        {
            m_playerReloadBar.OnReset += OnPlayerReloadBarReset;
        }

        if ( ( m_enemyReloadBar = m_game.TargetTankUnit.GetComponent<BattleReloadBar>() ) != null )
        {
            m_enemyReloadBar.OnReset += OnEnemyReloadBarReset;
        }
    }

    private void ClearReloadBars()
    {
        if ( m_playerReloadBar != null )
        {
            m_playerReloadBar.OnReset -= OnPlayerReloadBarReset;
        }

        if ( m_enemyReloadBar != null )
        {
            m_enemyReloadBar.OnReset -= OnEnemyReloadBarReset;
        }
    }

    private void OnPlayerReloadBarReset( BattleReloadBar reloadBar )
    {
        if ( m_playerReloadBarUI != null )
        {
            m_playerReloadBarUI.Reset( m_showBonusCharge );
            // Clearing the flag means later player resets in the same combat start without the
            // bonus charge, until PreCombat sets it again.
            m_showBonusCharge = false;
        }
    }

    private void OnEnemyReloadBarReset( BattleReloadBar reloadBar )
    {
        if ( m_enemyReloadBarUI != null )
        {
            // The enemy bar never gets the bonus charge.
            m_enemyReloadBarUI.Reset( false );
        }
    }

    // Update is called once per frame
    private void Update()
    {
        // An enabled kill camera hides both bars even while the battle state says they should
        // show.
        if ( m_showReloadBars == true && ( m_killCamera == null || m_killCamera.enabled == false ) )
        {
            // SetActive is called only when the active state actually differs, so it is not called
            // again every frame.
            if ( m_playerReloadBarUI != null && m_playerReloadBarUI.gameObject.activeSelf == false )
            {
                m_playerReloadBarUI.gameObject.SetActive( true );
            }
            
            if ( m_enemyReloadBarUI != null && m_enemyReloadBarUI.gameObject.activeSelf == false )
            {
                m_enemyReloadBarUI.gameObject.SetActive( true );
            }

            if ( m_playerReloadBarUI != null )
            {
                m_playerReloadBarUI.UpdateBar( m_playerReloadBar );
            }

            if ( m_enemyReloadBarUI != null )
            {
                m_enemyReloadBarUI.UpdateBar( m_enemyReloadBar );
            }
        }
        else
        {
            if ( m_playerReloadBarUI != null && m_playerReloadBarUI.gameObject.activeSelf == true )
            {
                m_playerReloadBarUI.gameObject.SetActive( false );
            }
            
            if ( m_enemyReloadBarUI != null && m_enemyReloadBarUI.gameObject.activeSelf == true )
            {
                m_enemyReloadBarUI.gameObject.SetActive( false );
            }
        }
    }
}
