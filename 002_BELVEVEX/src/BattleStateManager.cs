/*
 * Drives the battle flow as a state machine whose states are nested classes. Start finds the game
 * component on the same object and the view, aim target and input in the scene, forwards touch
 * events as messages, initialises the machine and fires "start". States move on either by
 * StateComplete or by named events: some poll game conditions in Execute, while others react to
 * "ShotHitMsg" by comparing its data with the player and target tank units and sending
 * "player_hit" or "target_hit".
 */
using UnityEngine;

public class BattleStateManager : StateMachine<BattleStateManager>
{
	private BattleView m_view = null;
	private IM2_AimTarget m_aimingTarget = null;
	private BattleGameAB m_game = null;
	
	private BattleInput m_input = null;
	
	void Start()
	{
		// A BattleInput must exist in the scene, because the subscriptions below dereference it
		// straight away.
		m_game = GetComponent<BattleGameAB>();
		m_view = FindObjectOfType(typeof(BattleView)) as BattleView;
		m_aimingTarget = FindObjectOfType(typeof(IM2_AimTarget)) as IM2_AimTarget;
		
		m_input = FindObjectOfType(typeof(BattleInput)) as BattleInput;
		m_input.OnTouchUp += OnTouchUp;
		m_input.OnTouchDown += OnTouchDown;
		
		// Initialise runs before the "start" event so the machine is set up to handle it.
		Initialise();
		
		SendEvent("start");
	}
	
	void OnDestroy()
	{
		// Unsubscribing stops input events from calling into this destroyed object.
		m_input.OnTouchUp -= OnTouchUp;
		m_input.OnTouchDown -= OnTouchDown;
	}
	
	void OnTouchDown(Vector3 pos)
	{
		// The touch position travels as message data; the current state's OnMessage decides what a
		// touch means.
		ProcessMessage("OnTouchDownMsg", pos);
	}
	
	void OnTouchUp(Vector3 pos)
	{
		ProcessMessage("OnTouchUpMsg", pos);
	}
	
	#region Debug_Methods
	void OnGUI()
	{
		// Display state names that have been provides by the StateDefinition attributes
		StateAttribute attribute = StateDefinition.GetAttributes(CurrentState.GetType());
		if (attribute != null)
		{
			GUILayout.Label("Current Game State : " + attribute.Name);
		}
		
	}
	#endregion // Debug_Methods
	
	[StateAttribute("Intro", "Intro_id_3")]
	class state_Intro : State<BattleStateManager>
	{
		public override void Enter()
		{
		}
		
		public override void Execute()
		{
			// Intro waits until the view reaches the StartAim mission point, then sends
			// "start_locking".
			if(Owner.m_view.CurrentMissionPoint == WaypointMissionPoint.MissionPoint.StartAim)
				SendEvent("start_locking");
		}
		
		public override void Exit()
		{
		}
	}
	
	[StateAttribute("PlayerIntro", "PlayerIntro_id_4")]
	class state_PlayerIntro : State<BattleStateManager>
	{
		public override void Enter()
		{
		}
		
		public override void Execute()
		{
		}
		
		public override void Exit()
		{
		}
	}
	
	[StateAttribute("TargetIntro", "TargetIntro_id_5")]
	class state_TargetIntro : State<BattleStateManager>
	{
		public override void Enter()
		{
		}
		
		public override void Execute()
		{
			// The mouse-button release is polled directly rather than through the BattleInput
			// events.
			if(Input.GetMouseButtonUp(0))
			{
				StateComplete();
			}
		}
		
		public override void Exit()
		{
		}
	}
	
	[StateAttribute("TapToContinue", "TapToContinue_id_9")]
	class state_TapToContinue : State<BattleStateManager>
	{
		public override void Enter()
		{
		}
		
		public override void Execute()
		{
		}
		
		public override void Exit()
		{
		}
	}
	
	[StateAttribute("PreLocking", "PreLocking_id_6")]
	class state_PreLocking : State<BattleStateManager>
	{
		public override void Enter()
		{
		}
		
		public override void Execute()
		{
			// PreLocking passes straight through on its first Execute, as PreCombat does.
			StateComplete();
		}
		
		public override void Exit()
		{
		}
	}
	
	[StateAttribute("Locking", "Locking_id_7")]
	class state_Locking : State<BattleStateManager>
	{
		public override void Enter()
		{
		}
		
		public override void Execute()
		{
			// Locking ends on lock-on, or when the lock timer runs out, except in a tutorial that
			// is not a normal battle, which keeps waiting for lock-on.
			if(Owner.m_aimingTarget.LockedOn)
			{
				StateComplete();
			}
			else
			{
				if(Owner.m_game.LockTimer <= 0.0f)
				{
					if(TutorialSystem.Instance == null || TutorialSystem.Instance.IsNormalBattle)
					{
						StateComplete();
					}
				}
			}
		}
		
		public override void Exit()
		{
		}
	}
	
	[StateAttribute("LockingResult", "LockingResult_id_8")]
	class state_LockingResult : State<BattleStateManager>
	{
		float m_timeBeforeCombat = 2.0f;
		public override void Enter()
		{
			// The pause is reset on each Enter, so every visit waits the full 2 seconds.
			m_timeBeforeCombat = 2.0f;
		}
		
		public override void Execute()
		{
			m_timeBeforeCombat -= Time.deltaTime;
			if(m_timeBeforeCombat <= 0.0f)
			{
				StateComplete();
			}
		}
		
		public override void Exit()
		{
		}
	}
	
	[StateAttribute("PreCombat", "PreCombat_id_11")]
	class state_PreCombat : State<BattleStateManager>
	{
		
		public override void Enter()
		{
		}
		
		public override void Execute()
		{
			StateComplete();
		}
		
		public override void Exit()
		{
		}
	}
	
	[StateAttribute("Reloading", "Reloading_id_10")]
	class state_Reloading : State<BattleStateManager>
	{
		public override void Enter()
		{
		}
		
		public override void Execute()
		{
		}
		
		public override void Exit()
		{
		}
		
		public override bool OnMessage(string msg, object data)
		{
			if(msg == "ShotHitMsg")
			{
				// Hit data is matched by reference against the two tank units; anything else falls
				// through to the base handler.
				if(data == Owner.m_game.PlayerTankUnit)
				{
					SendEvent("player_hit");
					return (true);
				}
				else if(data == Owner.m_game.TargetTankUnit)
				{
					SendEvent("target_hit");
					return (true);
				}
			}
			
			return base.OnMessage(msg, data);
		}
	}
	
	[StateAttribute("Aiming", "Aiming_id_12")]
	class state_Aiming : State<BattleStateManager>
	{
		public override void Enter()
		{
		}
		
		public override void Execute()
		{
		}
		
		public override void Exit()
		{
		}
		
		public override bool OnMessage(string msg, object data)
		{
			if(msg == "OnTouchDownMsg")
			{
				// A touch is consumed whether or not it fires; it completes the state only once
				// the turret has locked on.
				if(Owner.m_view.PlayerTankObject.Turret.HasLockedOn == true)
				{
					StateComplete();	
				}
				return true;
			}
			else if(msg == "ShotHitMsg")
			{
				if(data == Owner.m_game.PlayerTankUnit)
				{
					SendEvent("player_hit");
					return (true);
				}
				else if(data == Owner.m_game.TargetTankUnit)
				{
					SendEvent("target_hit");
					return (true);
				}
			}
			
			return base.OnMessage(msg, data);
		}
	}
	
	[StateAttribute("Firing", "Firing_id_13")]
	class state_Firing : State<BattleStateManager>
	{
		public override void Enter()
		{
		}
		
		public override void Execute()
		{
		}
		
		public override void Exit()
		{
		}
		
		
		
		public override bool OnMessage(string msg, object data)
		{
			if(msg == "ShotHitMsg")
			{
				if(data == Owner.m_game.PlayerTankUnit)
				{
					SendEvent("player_hit");
					return (true);
				}
				else if(data == Owner.m_game.TargetTankUnit)
				{
					SendEvent("target_hit");
					return (true);
				}
			}
			
			return base.OnMessage(msg, data);
		}
	}
	
	[StateAttribute("FiringResult", "FiringResult_id_14")]
	class state_FiringResult : State<BattleStateManager>
	{
		public override void Enter()
		{
		}
		
		public override void Execute()
		{
			// FiringResult completes on its first Execute, so it handles hit messages only if they
			// arrive before that.
			StateComplete();
		}
		
		public override void Exit()
		{
		}
		
		public override bool OnMessage(string msg, object data)
		{
			if(msg == "ShotHitMsg")
			{
				if(data == Owner.m_game.PlayerTankUnit)
				{
					SendEvent("player_hit");
					return (true);
				}
				else if(data == Owner.m_game.TargetTankUnit)
				{
					SendEvent("target_hit");
					return (true);
				}
			}
			
			return base.OnMessage(msg, data);
		}
	}
	
	[StateAttribute("PlayerDead", "PlayerDead_id_15")]
	class state_PlayerDead : State<BattleStateManager>
	{
		public override void Enter()
		{
		}
		
		public override void Execute()
		{
			// PlayerDead and TargetDead pass straight through.
			StateComplete();
		}
		
		public override void Exit()
		{
		}
	}
	
	[StateAttribute("TargetDead", "TargetDead_id_16")]
	class state_TargetDead : State<BattleStateManager>
	{
		public override void Enter()
		{
		}
		
		public override void Execute()
		{
			StateComplete();
		}
		
		public override void Exit()
		{
		}
	}
	
	[StateAttribute("Victory", "Victory_id_17")]
	class state_Victory : State<BattleStateManager>
	{
		public override void Enter()
		{
		}
		
		/// <summary>
		/// Victory, Defeat and Results have no logic of their own, so they stay current until an
		/// event moves the machine on.
		/// </summary>
		public override void Execute()
		{
		}
		
		public override void Exit()
		{
		}
	}
	
	[StateAttribute("Defeat", "Defeat_id_18")]
	class state_Defeat : State<BattleStateManager>
	{
		public override void Enter()
		{
		}
		
		public override void Execute()
		{
		}
		
		public override void Exit()
		{
		}
	}
	
	[StateAttribute("Results_id_19")]
	class state_Results : State<BattleStateManager>
	{
		public override void Enter()
		{
		}
		
		public override void Execute()
		{
		}
		
		public override void Exit()
		{
		}
	}
}
