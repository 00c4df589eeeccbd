/*
 * Drives the battle HUD's player and enemy status readouts from the battle state and the tanks'
 * reload and aim bars. Start subscribes to the battle controller's state event. Entering Combat
 * caches the bars and turns messages on, while the other states clear them. While messages are on
 * and no kill camera is showing, Update picks a player message and an enemy sprite each frame.
 * Both Set methods remember the last message and skip repeats, so Reset is stored to force the
 * next call through.
 */
using UnityEngine;
using Battle;

public class StatusHUD : MonoBehaviour
{

	/// <summary>
	/// Reset (-1) matches no shown message, so storing it makes the next call apply even None; None
	/// is 0 and Wait, Ready and Max follow as 1 to 3.
	/// </summary>
	public enum HudPlayerStatusMessages
	{
		Reset = -1,
		None,
		Wait,
		Ready,
		Max
	}

	/// <summary>
	/// Values double as indices into m_enemyStatus: None 0, Warning 1, Danger 2; Reset (-1) matches
	/// no sprite.
	/// </summary>
	public enum HudEnemyStatusMessages
	{
		Reset = -1,
		None,
		Warning,
		Danger
	}

	[SerializeField]
	private BattleHUDConnector m_HUDConnector;
	private BattleGameAB m_game;
	private BattleReloadBar m_playerReloadBar;
	private BattleReloadBar m_enemyReloadBar;
	private AimBar m_aimBar;
	[SerializeField]
	private UISprite[] m_enemyStatus;
	[SerializeField]
	private UILabel m_playerReloadStatus;
	[SerializeField]
	private UILabel m_playerAimStatus;

	private bool m_messagesActive;
	private KillCamera m_killCamera;

	private HudPlayerStatusMessages m_currentPlayerMsg = HudPlayerStatusMessages.Reset;
	private HudEnemyStatusMessages m_currentEnemyMsg = HudEnemyStatusMessages.Reset;

	/// <summary>
	/// Volume state handed by reference to Utilities.StepVolume while the Ready aim percentage
	/// changes.
	/// </summary>
	private float m_currentVolume;

	// Use this for initialization
	void Start ()
	{
		m_game = m_HUDConnector.BattleController;
		if(m_game != null)
		{
			m_game.OnStateChange += HandleM_stateOnStateChange;
		}

		m_currentPlayerMsg = HudPlayerStatusMessages.Reset;
		m_currentEnemyMsg = HudEnemyStatusMessages.Reset;

		m_killCamera = Camera.main.GetComponent<KillCamera>();

		SetPlayerStatus(HudPlayerStatusMessages.None);
		SetEnemyStatus(HudEnemyStatusMessages.None);
	}

	void OnDestroy()
	{
		if(m_game != null)
		{
			m_game.OnStateChange -= HandleM_stateOnStateChange;
		}
		// Stops the charge sound so it does not outlive the HUD.
		AudioManager.StopSound("UI/ShotCharge");
	}

	void HandleM_stateOnStateChange (Battle.BattleConstants.BattleState nextState)
	{
		switch(nextState)
		{
		case BattleConstants.BattleState.Idle:
			// Only clears the cached messages; the displays keep their text until the next Set
			// call repaints them.
			m_currentPlayerMsg = HudPlayerStatusMessages.Reset;
			m_currentEnemyMsg = HudEnemyStatusMessages.Reset;
			break;

		case BattleConstants.BattleState.PreLock:
		case BattleConstants.BattleState.Locking:
		case BattleConstants.BattleState.LockingResult:
		case BattleConstants.BattleState.PreCombat:
			SetPlayerStatus(HudPlayerStatusMessages.None);
			SetEnemyStatus(HudEnemyStatusMessages.None);
			m_messagesActive = false;
			break;

		case Battle.BattleConstants.BattleState.Combat:
			// Update reads these bars once messages are on, so they must be fetched before
			// m_messagesActive is set.
			FindComponents();
			m_messagesActive = true;
			break;

		case BattleConstants.BattleState.PlayerDead:
		case BattleConstants.BattleState.TargetDead:
		case BattleConstants.BattleState.Victory:
		case BattleConstants.BattleState.Defeat:
		default:
			SetPlayerStatus(HudPlayerStatusMessages.None);
			SetEnemyStatus(HudEnemyStatusMessages.None);
			m_messagesActive = false;
			break;
		}
	}

	private void FindComponents()
	{
		m_playerReloadBar = m_game.PlayerTankUnit.GetComponent<BattleReloadBar>();
		m_enemyReloadBar = m_game.TargetTankUnit.GetComponent<BattleReloadBar>();
		m_aimBar = m_game.PlayerTankUnit.GetComponent<AimBar>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		// An enabled kill camera hides both readouts, as does any state outside Combat.
		if(m_messagesActive && (m_killCamera == null || !m_killCamera.enabled))
		{
			if(m_playerReloadBar.ReloadPosition < 1.0f)
			{
				SetPlayerStatus(HudPlayerStatusMessages.Wait);
			}
			else if(m_aimBar.IsAtMaximum)
			{
				SetPlayerStatus(HudPlayerStatusMessages.Max);
			}
			else
			{
				SetPlayerStatus(HudPlayerStatusMessages.Ready);
			}

			// Enemy thresholds: reload 0.3 shows nothing, 0.6 shows Warning, 1.0 or more shows
			// Danger.
			if(m_enemyReloadBar.ReloadPosition < 0.45f)
			{
				SetEnemyStatus(HudEnemyStatusMessages.None);
			}
			else if(m_enemyReloadBar.ReloadPosition < 1.0f)
			{
				SetEnemyStatus(HudEnemyStatusMessages.Warning);
			}
			else
			{
				SetEnemyStatus(HudEnemyStatusMessages.Danger);
			}
		}
		else
		{
			SetPlayerStatus(HudPlayerStatusMessages.None);
			SetEnemyStatus(HudEnemyStatusMessages.None);
		}
	}

	public void SetPlayerStatus(HudPlayerStatusMessages msg)
	{
		// Runs before the repeat check, so while Ready holds, the aim percentage refreshes every
		// frame: a bonus of 0.374 shows "37%". The charge sound is updated only when StepVolume
		// returns true.
		if(msg == HudPlayerStatusMessages.Ready && m_playerAimStatus != null)
		{
			m_playerAimStatus.text = string.Format("{0}%", Mathf.FloorToInt(m_aimBar.BonusAmount * 100.0f));

			if(Utilities.StepVolume(m_aimBar.BonusAmount * 100.0f, ref m_currentVolume, 20))
			{
				AudioManager.UpdateSound("UI/ShotCharge", "charge", m_currentVolume);
			}
		}

		if(m_currentPlayerMsg == msg)
		{
			return;
		}
		
		switch(msg)
		{
		case HudPlayerStatusMessages.None:
			if(m_playerAimStatus != null)
			{
				m_playerAimStatus.text = string.Empty;
			}
			if(m_playerReloadStatus != null)
			{
				m_playerReloadStatus.text = string.Empty;
			}
			break;

		case HudPlayerStatusMessages.Wait:
			if(m_playerAimStatus != null)
			{
				m_playerAimStatus.text = "WAIT";
			}
			if(m_playerReloadStatus != null)
			{
				m_playerReloadStatus.text = string.Empty;
			}
			break;
			
		// The aim label is left alone here because the percentage above already fills it.
		case HudPlayerStatusMessages.Ready:
			if(m_playerReloadStatus != null)
			{
				m_playerReloadStatus.text = "RDY";
			}
			break;
			
		case HudPlayerStatusMessages.Max:
			if(m_playerAimStatus != null)
			{
				m_playerAimStatus.text = "MAX";
			}
			if(m_playerReloadStatus != null)
			{
				m_playerReloadStatus.text = "RDY";
			}
			break;
		}
		
		m_currentPlayerMsg = msg;
	}

	public void SetEnemyStatus(HudEnemyStatusMessages msg)
	{
		if(m_currentEnemyMsg == msg)
		{
			return;
		}
		else if(m_enemyStatus != null && (int)msg < m_enemyStatus.Length)
		{
			for(int i = 0; i < m_enemyStatus.Length; ++i)
			{
				if(m_enemyStatus[i] != null)
				{
					bool en = (i == (int)msg);
					if(en != m_enemyStatus[i].enabled)
					{
						m_enemyStatus[i].enabled = en;
					}
				}
			}
		}
		else
		{
			// A message beyond the array is not recorded, so the same message is attempted again
			// on the next call.
			return;
		}

		m_currentEnemyMsg = msg;
	}
}
