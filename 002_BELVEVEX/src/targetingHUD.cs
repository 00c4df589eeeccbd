/*
 * Drives the battle targeting HUD from battle state changes and per-frame aim data. Start gets the
 * aim target, battle controller and view through a connector, searching the scene if none is
 * assigned, and subscribes to their events; OnDestroy unsubscribes. State changes set the aiming
 * and locking flags and show or hide the lock banner, countdown and reticule pulse. Update feeds
 * aim data into the aiming and focus widgets while locking. It also moves the turret reticule
 * toward an aim point, snapping or easing.
 */
using UnityEngine;

public class TargetingHUD : MonoBehaviour 
{
	[SerializeField] protected AimTargetsUI m_aimingUI;
	[SerializeField] protected FocusUI m_focusUI;
	
	[SerializeField] protected AcquiredLockUI m_acquiredLockUI;
	
	[SerializeField] private GameObject m_vinetteUI;
	
	[SerializeField] private Color m_failLockBannerColor = Color.red;
	[SerializeField] private Color m_okLockBannerColor = Color.gray;
	[SerializeField] private Color m_goodLockBannerColor = Color.white;
	[SerializeField] private Color m_greatLockBannerColor = Color.blue;
	[SerializeField] private Color m_excellentLockBannerColor = Color.green;
	[SerializeField] private Color m_perfectLockBannerColor = Color.yellow;	
	
	[SerializeField] protected CountDownUI m_countDownUI;
	[SerializeField] protected UIAnchor m_offScreenArrows;
	
	[SerializeField] protected BattleHUDConnector m_HUDConnector;
	
	/// <summary>
	/// These are screen-space distances. During locking the reticule snaps to the aim position
	/// within 15, stays snapped until 20 apart, and jumps instead of easing beyond 150.
	/// </summary>
	float m_clampDist = 15;
	float m_breakDist = 20;
	float m_jumpDist = 150;

	private IM2_DesiredAimTarget m_aim;
	private BattleGameAB m_game;
	private BattleView m_view;
	

	[SerializeField] private bool m_useVinette;
	[SerializeField] private GameObject m_reticulePulseRoot;
	[SerializeField] private FocusBands m_focusBands;

	/// <summary>
	/// True while the reticule is held on the aim position during locking.
	/// </summary>
	private bool m_locked;

	/// <summary>
	/// Fraction of the remaining gap closed each frame; with a gap of 100 the reticule moves 15
	/// this frame.
	/// </summary>
	private float m_desiredReticuleElasticity = 0.15f;

	private Battle.BattleConstants.BattleState m_currentState;

	private bool m_aiming;
	private bool m_locking;

	protected virtual AcquiredLockUI AcquiredLock { get { return m_acquiredLockUI; } }
	protected virtual CountDownUI CountDown { get { return m_countDownUI; } }

	private BattleMechanic PlayerUnit { get { return m_game.PlayerTankUnit; } }

	// ------------------------------------------------------------------------------
	// Logic
	// ------------------------------------------------------------------------------
	protected virtual void Start()
	{
		// Get References
		if(m_HUDConnector == null)
			m_HUDConnector = FindObjectOfType<BattleHUDConnector>();
		
		// A connector must exist by this point, because all three references are read from it.
		m_aim = m_HUDConnector.AimTarget;
		m_game = m_HUDConnector.BattleController;
		m_view = m_HUDConnector.BattleView;
		
		m_game.OnStateChange += HandleM_battleStateOnStateChange;
		m_view.OnKillCam += Handle_onKillCam;
	}
	
	void OnDestroy()
	{
		// The checks cover an object destroyed before Start assigned these references.
		if(m_game != null)
			m_game.OnStateChange -= HandleM_battleStateOnStateChange;
		if(m_view != null)
			m_view.OnKillCam -= Handle_onKillCam;
	}
	
	void Handle_onKillCam(GameObject winner,GameObject loser)
	{
		// Clearing this hides the turret aim graphic on the next Update.
		m_aiming = false;
	}
	
	void HandleM_battleStateOnStateChange(Battle.BattleConstants.BattleState nextState)
	{
		OnBattleStateChanged(nextState);
	}
	
	protected virtual bool IsLocking(Battle.BattleConstants.BattleState nextState)
	{
		return nextState == Battle.BattleConstants.BattleState.Locking;
	}

	protected virtual void OnBattleStateChanged(Battle.BattleConstants.BattleState nextState) {

		// This is set before the switch and can be overridden, so the Update branches follow
		// whatever IsLocking decides.
		m_locking = IsLocking(nextState);

		switch(nextState)
		{
			case Battle.BattleConstants.BattleState.Idle:
				break;
			case Battle.BattleConstants.BattleState.PreLock:
				m_aiming = false;
				AcquiredLock.gameObject.SetActive(false);
				CountDown.gameObject.SetActive(false);
				m_reticulePulseRoot.gameObject.SetActive(false);
				break;
			case Battle.BattleConstants.BattleState.Locking:
				m_aiming = true;
				m_locked = false;
				CountDown.gameObject.SetActive(true);
				break;
			case Battle.BattleConstants.BattleState.LockingResult:
				AcquiredLock.gameObject.SetActive(true);
				
				// The score at this moment becomes the game's final lock result.
				m_game.LockResult = m_aim.LockOnScore;
				
				string lockDescriptionText = string.Empty;
				Color lockDescriptionColour = Color.white;
				
				// The score picks a band, which supplies the localized banner text and colour.
				FocusBands.FocusBonusBand band = m_focusBands.GetBand(m_aim.LockOnScore);
				lockDescriptionText = Localiser.Instance.GetString(band.FocusString);
				lockDescriptionColour = band.BannerColour;

				AcquiredLock.Text = lockDescriptionText;
				AcquiredLock.Colour = lockDescriptionColour;
				CountDown.gameObject.SetActive(false);
				break;
			case Battle.BattleConstants.BattleState.PreCombat:
				AcquiredLock.gameObject.SetActive(false);
				CountDown.gameObject.SetActive(false);
				break;
			case Battle.BattleConstants.BattleState.Combat:
				// The pulse follows the player tank's state only when Combat is entered, not later
				// tank state changes.
				switch (PlayerUnit.State)
				{
					case TankState.Aiming:
					case TankState.Firing:
					if (FeatureSelector.HudLevel == FeatureSelector.FeatureLevel.Full)
					{
						m_reticulePulseRoot.gameObject.SetActive(true);
					}
					break;
					case TankState.PreAiming:
					case TankState.Reloading:
					m_reticulePulseRoot.gameObject.SetActive(false);
					break;
				}
				break;
			case Battle.BattleConstants.BattleState.PlayerDead:
			case Battle.BattleConstants.BattleState.TargetDead:
			case Battle.BattleConstants.BattleState.Victory:
			case Battle.BattleConstants.BattleState.Defeat:
				m_reticulePulseRoot.gameObject.SetActive(false);
				break;

		}

	}
	
	void Update ()
	{
		if(m_locking)
		{
			if(m_aimingUI.gameObject.activeSelf)
				m_aimingUI.ShowAll(true);
			
			if(	!m_focusUI.gameObject.activeSelf)
				m_focusUI.gameObject.SetActive(true);
			
			if(m_vinetteUI != null)
				m_vinetteUI.gameObject.SetActive(m_useVinette);
			
			m_aimingUI.AimPosition = m_aim.ScreenPosition;
			m_aimingUI.HadUserInput = m_aim.HadUserInput;
			m_aimingUI.LockQuality = m_aim.LockQuality;
			m_focusUI.LockAmount = m_aim.LockOnScore;
			m_focusUI.LockQuality = m_aim.LockQuality;

			m_game.LockResult = m_aim.LockOnScore;
			
			// Disable timer if its the tutorial
			if(TutorialSystem.Instance != null && !TutorialSystem.Instance.IsNormalBattle && CountDown.gameObject.activeInHierarchy)
			{
				CountDown.gameObject.SetActive(false);
			}
			// The countdown value keeps updating even when the tutorial has hidden it.
			CountDown.Seconds = m_game.LockTimer;
			
			// Ensure off screen arrows use the correct rotation
			if(m_offScreenArrows != null)
			{
				// A side of 1 means right, -1 means left, and anything else hides the arrows. The
				// offset's x is kept negative on the right and positive on the left, and the arrow
				// is turned 180 degrees on the left.
				if(m_aim.TargetSide == 1)
				{
					m_offScreenArrows.gameObject.SetActive(true);
					m_offScreenArrows.side = UIAnchor.Side.Right;
					m_offScreenArrows.transform.localRotation = Quaternion.Euler(0,0,0);
					
					if (m_offScreenArrows.relativeOffset.x > 0)
						m_offScreenArrows.relativeOffset.x *= -1;
					
					
				}
				else if(m_aim.TargetSide == -1)
				{
					m_offScreenArrows.gameObject.SetActive(true);
					m_offScreenArrows.side = UIAnchor.Side.Left;
					m_offScreenArrows.transform.localRotation = Quaternion.Euler(0,0,180);
					
					if (m_offScreenArrows.relativeOffset.x < 0)
						m_offScreenArrows.relativeOffset.x *= -1;
				}
				else
				{
					m_offScreenArrows.gameObject.SetActive(false);
				}
				
			}
		}
		else
		{
			if(m_aimingUI.gameObject.activeInHierarchy)
				m_aimingUI.ShowTargetGraphic(false);
			if(m_focusUI.gameObject.activeInHierarchy)
				m_focusUI.gameObject.SetActive(false);
			if(m_offScreenArrows != null && m_offScreenArrows.gameObject.activeInHierarchy)
				m_offScreenArrows.gameObject.SetActive(false);
			if(m_vinetteUI != null)
				m_vinetteUI.gameObject.SetActive(false);
		}
		
		// While locking, a positive lock-on rate counts as locked; otherwise, while aiming, the
		// turret's own lock state decides.
		bool aimingLocked = false;
		if (m_locking) 
		{
			float v = m_aim.RateLockOn();
			if (v > 0.0f)
				aimingLocked = true;
		}
		else if (m_aiming) 
		{
			aimingLocked = m_view.PlayerTankObject.Turret.HasLockedOn;
		}
		
		
		
		if(m_aiming)
		{
			m_aimingUI.ShowTurretAimGraphic(true);
			m_aimingUI.SetTurretAimState(aimingLocked);
			Vector3 aimPos;
			
			if(m_locking)
			{
				float diff = 0;
				// For example, a gap of 12 while unlocked snaps and locks; 18 then stays locked;
				// 22 unlocks and follows the turret target.
				aimPos = Utilities.SafeWorldToScreenPoint(m_view.Camera,m_aim.GetTurretTarget());
				diff = (m_aimingUI.AimPosition - aimPos ).magnitude;
				if(m_locked && diff < m_breakDist)
				{
					aimPos = m_aimingUI.AimPosition;
				}
				else if(!m_locked && diff < m_clampDist)
				{
					m_locked = true;
					aimPos = m_aimingUI.AimPosition;
				}
				else
				{
					m_locked = false;
				}
				
			}
			else if(aimingLocked)
			{
				// A locked turret puts the reticule on the target itself.
				aimPos = Utilities.SafeWorldToScreenPoint(m_view.Camera,m_aim.TargetPosition);
			}
			else
			{
				aimPos = Utilities.SafeWorldToScreenPoint(m_view.Camera,m_aim.GetTurretTarget());
			}
			
			// A gap above 150 snaps at once; a gap of 40 moves 6 this frame.
			if((aimPos - m_aimingUI.TargetPosition).magnitude > m_jumpDist)
			{
				m_aimingUI.TargetPosition = aimPos;
			}
			else
			{
				m_aimingUI.TargetPosition += (aimPos - m_aimingUI.TargetPosition)*m_desiredReticuleElasticity;
			}
		}
		else
		{
			// When not aiming, only the turret graphic is hidden; the snap state and reticule
			// position stay as they were.
			m_aimingUI.ShowTurretAimGraphic(false);
		}
	}
	
	
}
