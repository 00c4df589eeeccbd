using UnityEngine;

/// <summary>
/// Pauses play with a tap prompt once the engage banner first appears, and resumes on the first
/// touch.
/// </summary>
public class PreLockTapUI : MonoBehaviour 
{
	[SerializeField] private BattleHUDConnector m_connector;
	[SerializeField] private GameObject m_message;
	[SerializeField] private GameObject m_engageBanner;

	private bool m_wait = false;
	private bool m_done = false;
	
	private BattleGameAB m_game;
	private float m_prevTimeScale = 1f;
	
	private void Awake()
	{
		if( m_connector != null )
		{
			m_game = m_connector.BattleController;
			m_game.OnStateChange += HandleBattleGameStateChange;
		}
	}
	
	private void OnDestroy() 
	{
		if( m_game != null )
		{
			m_game.OnStateChange -= HandleBattleGameStateChange;
		}
	}
	
	private void HandleBattleGameStateChange( Battle.BattleConstants.BattleState nextState ) 
	{
		switch( nextState )
		{
			case Battle.BattleConstants.BattleState.PreLock:
				// Clearing both flags lets the prompt show again for each PreLock phase.
				m_done = false;
				m_wait = false;

				m_engageBanner.SetActive(false);
				m_message.SetActive(false);
				break;
		}
	}
	
	// we use LateUpdate here as the message is activated in BattleTimersAB.InitBattle() on the first Update
	private void LateUpdate()
	{
		if(m_engageBanner.activeSelf && m_done == false && m_wait == false)
		{
			m_engageBanner.SetActive(false);
			m_message.SetActive(true);
			
			// Saved so the tap restores whatever scale was in force before the pause, not a fixed
			// 1.
			m_prevTimeScale = Time.timeScale;
			m_wait = true;
		}
		else if(m_wait)
		{
			// Some messed up HUD stuff is enabling & disabling our message after we've already shown it when Time.timeScale == 0f
			// Just do a quick check/fix here.
			if(!m_message.activeSelf)
			{
				m_message.SetActive(true);
			}
			
			// hide the engage banner, it looks kinda silly while we're presenting the launch meter message
			if(m_engageBanner.activeSelf)
			{
				m_engageBanner.SetActive(false);
			}
						
			if(m_connector.Input.TouchDownThisFrame)
			{
				// restore time scale
				Time.timeScale = m_prevTimeScale;
				
				m_wait = false;
				m_done = true;

				// Shown again after the tap; m_done stops the first branch from hiding it a second
				// time.
				m_engageBanner.SetActive(true);
				
				// HACK! kill this off if it's here.
				GlobalHUD.Instance.HideTankInfo();
				GlobalHUD.Instance.HideChallengeModeIntro();
			}
			else
			{
				// Reapplied every frame while waiting, so anything that resets the time scale is
				// overridden until the tap.
				Time.timeScale = 0f;
			}
		}
		else if(m_message.activeSelf)
		{
			m_message.SetActive(false);
		}
	}
}
