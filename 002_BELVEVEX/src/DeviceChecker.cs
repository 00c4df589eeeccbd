/*
 * Startup state machine that runs before the first game scene. It can show a debug picker for the
 * battle mechanic, then probes the device for tampering, logs analytics, settles whether saves
 * come from cloud or local storage, and loads the first scene. States are shared static instances,
 * and each picks the next by calling ChangeState from Enter, Execute or OnMessage. The button
 * handler passes a label to the current state as a "ButtonPressed" message, and the states compare
 * that label with the localised strings exposed here. Tamper results are held in static properties
 * that outlive this component.
 */
using System.Collections.Generic;
using UnityEngine;


public class DeviceChecker : StateMachine<DeviceChecker>
{
	/// <summary>
	/// Public, static and mutable, so any code can read or change it; it is filled when the class
	/// is first used.
	/// </summary>
	public static 	Dictionary<iPhoneGeneration, string>	UnSupportedDevices = new Dictionary<iPhoneGeneration, string>() 
	{ 
		{ iPhoneGeneration.iPhone, "iPhone 1" },
		{ iPhoneGeneration.iPhone3G, "iPhone 3G" },
		{ iPhoneGeneration.iPhone3GS, "iPhone 3GS" },
		{ iPhoneGeneration.iPodTouch1Gen, "iPod Touch 1" },
		{ iPhoneGeneration.iPodTouch2Gen, "iPod Touch 2" },
		{ iPhoneGeneration.iPodTouch3Gen, "iPod Touch 3" },
		{ iPhoneGeneration.iPad1Gen, "iPad 1" },
		{ iPhoneGeneration.iPodTouch4Gen, "iPod Touch 4" }
	};

	[SerializeField] CrackTest 		m_crackTest;
	[SerializeField] bool			m_selectMechanic = false;
	[SerializeField] string			m_performanceWarning = "29-PerformanceWarning";
	/// <summary>
	/// Scene loaded by the LoadGame state; it should name a scene included in the build.
	/// </summary>
	[SerializeField] string			m_firstGameScene = "00-Empty";
	
	/// <summary>
	/// Each state is one static instance shared by every DeviceChecker, so fields such as the
	/// countdown and the timeout are shared too; each Enter resets them.
	/// </summary>
	static	state_SelectMechanic	SelectMechanic = new state_SelectMechanic();
	static	state_CheckJailBroken	CheckJailBroken = new state_CheckJailBroken();
	static	state_CheckUseCloud		CheckUseCloud = new state_CheckUseCloud();
	static	state_CheckSaveGame		CheckSaveGame = new state_CheckSaveGame();
	static state_ShowDialog			ShowDialog = new state_ShowDialog();
	static	state_ShowCloudDialog	ShowCloudDialog = new state_ShowCloudDialog();
	static	state_ShowLocalDialog	ShowLocalDialog = new state_ShowLocalDialog();
	static	state_PostDialog		PostDialog = new state_PostDialog();
	static	state_LoadGame			LoadGame = new state_LoadGame();

	/// <summary>
	/// Backing field for JailBroken; static, so the value survives scene loads.
	/// </summary>
	static 	bool					m_jailBroken = false;
	bool							m_mechanicSelected = false;

	public static bool JailBroken
	{
		get
		{
			return (m_jailBroken);
		}
		
		set
		{
			m_jailBroken = value;
		}
	}
	
	public static bool IAPFree
	{
		get;
		set;
	}
	
	public static bool IAPCracker
	{
		get;
		set;
	}
	
	public static bool LocalStore
	{
		get;
		set;
	}
	
	/// <summary>
	/// True when any of the three library probes found its file; CheckJailBroken then forces
	/// JailBroken to true.
	/// </summary>
	public static bool EntersSH
	{
		get
		{
			return (IAPFree || IAPCracker || LocalStore);
		}
	}

	public static bool SupportsCharity
	{
		get
		{
			// Fixed at false, so the charity analytics event in CheckJailBroken is not logged.
			return (false);
		}
	}
	
	public static bool Cydia
	{
		get;
		set;
	}
	
	public	static	string SaveGameTitle
	{
		get
		{
			// Each of these looks up its text through Localiser on every read. The states compare
			// pressed-button labels with these values, so dialog buttons must use labels from the
			// same keys.
			return (Localiser.Instance.GetString("id_cloud_title"));
		}
	}
	
	public	static	string AskUseCloudString
	{
		get
		{
			return (Localiser.Instance.GetString("id_enable_cloud"));
		}
	}
	
	public	static	string CloudOnlyString
	{
		get
		{
			return (Localiser.Instance.GetString("id_cloud_data_only"));
		}
	}
	
	public	static	string CloudLocalDifferString
	{
		get
		{
			return (Localiser.Instance.GetString("id_local_cloud_differ"));
		}
	}
	
	public	static	string LocalNewerString
	{
		get
		{
			return (Localiser.Instance.GetString("id_local_newer"));
		}
	}
	
	public	static	string CloudNewerString
	{
		get
		{
			return (Localiser.Instance.GetString("id_cloud_newer"));
		}
	}
	
	public	static	string UseLocalString
	{
		get
		{
			return (Localiser.Instance.GetString("id_use_local"));
		}
	}
	
	public	static	string UseCloudString
	{
		get
		{
			return (Localiser.Instance.GetString("id_use_cloud"));
		}
	}
	
	public	static	string YesButtonString
	{
		get
		{
			return (Localiser.Instance.GetString("id_confirm_yes"));
		}
	}
	
	public	static	string NoButtonString
	{
		get
		{
			return (Localiser.Instance.GetString("id_confirm_no"));
		}
	}
	
	public	static	string CloudButtonString
	{
		get
		{
			return (Localiser.Instance.GetString("id_confirm_use_cloud"));
		}
	}
	
	public	static	string LocalButtonString
	{
		get
		{
			return (Localiser.Instance.GetString("id_confirm_use_local"));
		}
	}
	
	public	static	string LatestButtonString
	{
		get
		{
			return (Localiser.Instance.GetString("id_confirm_use_latest"));
		}
	}
	
#region Unity Functions
	/// <summary>
	/// Chooses the entry state. With m_selectMechanic set, it goes to the picker and turns off the
	/// A/B test until a button turns it back on. Otherwise it goes straight to the tamper check
	/// with the A/B test on.
	/// </summary>
	void Start()
	{
		if (m_selectMechanic)
		{
			BattleMechanic.UseABTest = false;
			ChangeState(SelectMechanic);
		}
		else
		{
			BattleMechanic.UseABTest = true;
			ChangeState(CheckJailBroken);
		}
	}
	
	void HandleEtceteraManageralertButtonClickedEvent (string button)
	{
		// States that don't handle the message return false, so an unexpected label is ignored.
		ProcessMessage("ButtonPressed", button);
	}
	
	/// <summary>
	/// Opens the dialog that matches the stored conflict result. It returns false for any other
	/// result, which makes ShowDialog skip ahead to PostDialog.
	/// </summary>
	public static bool ShowSaveGameConflictDialog ()
	{
		if (SDDPrefs.getConflictResult() == SDDPrefs.ConflictResult.CloudOnly)
		{
			ShowCloudOnlyDialog();
			return (true);
		}
		else
		if (SDDPrefs.getConflictResult() == SDDPrefs.ConflictResult.CloudNewer)
		{
			ShowCloudNewerDialog();
			return (true);
		}
		else
		if (SDDPrefs.getConflictResult() == SDDPrefs.ConflictResult.LocalNewer)
		{
			ShowLocalNewerDialog();
			return (true);
		}
		else
		if (SDDPrefs.getConflictResult() == SDDPrefs.ConflictResult.Differ)
		{
			ShowCloudLocalDifferDialog();
			return (true);
		}
		return (false);
	}
	
	public static void ShowAskUseCloudDialog ()
	{
	}
	
	public static void ShowCloudLocalDifferDialog ()
	{
	}

	public static void ShowCloudOnlyDialog ()
	{
	}
	
	public static void ShowCloudNewerDialog ()
	{
	}
	
	public static void ShowLocalNewerDialog ()
	{
	}
	
	public static void ShowConfirmUseCloud ()
	{
	}

	public static void ShowConfirmUseLocal ()
	{
	}

	
	void OnGUI()
	{
		// Buttons appear only while in the picker state. Each click sets
		// BattleMechanic.MechanicType, or turns the A/B test back on, and sends
		// "MechanicSelected", which moves to the tamper check.
		if (CurrentState == SelectMechanic)
		{
			int 	w = Screen.width / 2;
			
			if (GUILayout.Button("Original", GUILayout.Width(200), GUILayout.Height(50)))
			{
				BattleMechanic.MechanicType = BattleMechanicType.Original;
				ProcessMessage("MechanicSelected");
			}
			if (GUILayout.Button("Concept 1", GUILayout.Width(200), GUILayout.Height(50)))
			{
				BattleMechanic.MechanicType = BattleMechanicType.Mechanic_C1;
				ProcessMessage("MechanicSelected");
			}
			if (GUILayout.Button("Concept 4", GUILayout.Width(200), GUILayout.Height(50)))
			{
				BattleMechanic.MechanicType = BattleMechanicType.Mechanic_C4;
				ProcessMessage("MechanicSelected");
			}
			if (GUILayout.Button("Concept 5", GUILayout.Width(200), GUILayout.Height(50)))
			{
				BattleMechanic.MechanicType = BattleMechanicType.Mechanic_C5;
				ProcessMessage("MechanicSelected");
			}
			if (GUILayout.Button("Concept 6 (Original+)", GUILayout.Width(200), GUILayout.Height(50)))
			{
				BattleMechanic.MechanicType = BattleMechanicType.Mechanic_C6;
				ProcessMessage("MechanicSelected");
			}
			if (GUILayout.Button("Use A/B Test", GUILayout.Width(200), GUILayout.Height(50)))
			{
				BattleMechanic.UseABTest = true;
				ProcessMessage("MechanicSelected");
			}
		}
	}
	
	#endregion

	
	#region states
	private class state_SelectMechanic : State<DeviceChecker>
	{
		public override void	Execute ()
		{
		}
		public override bool  	OnMessage (string msg, object data)
		{
			if (msg == "MechanicSelected")
			{
				ChangeState(CheckJailBroken);
				return (true);
			}
			// Any other message goes to the base handler.
			return (base.OnMessage(msg, data));
		}
	}

	private class state_CheckJailBroken : State<DeviceChecker>
	{
		/// <summary>
		/// Number of Execute calls skipped before probing. Starting at 2, the probe runs on the
		/// third Execute after Enter: 2 becomes 1, 1 becomes 0, then it runs.
		/// </summary>
		int m_countDown = 2;	
		public override void	Enter ()
		{
			m_countDown = 2;	
		}
		public override void	Execute ()
		{
			
			if (m_countDown <= 0)
			{				
				bool 	useCloud = false;
				
				// The library probes run first; if any of them finds a file, it overrides the
				// result of CheckIfJailBroken below.
				IAPFree = CrackTest.FileExists("/Library/MobileSubstrate/DynamicLibraries/IAPFreeService.dylib");
				IAPCracker = CrackTest.FileExists("/Library/MobileSubstrate/DynamicLibraries/iap.dylib");
				LocalStore = CrackTest.FileExists("/Library/MobileSubstrate/DynamicLibraries/LocalIAPStore.dylib");
				JailBroken = Owner.m_crackTest.CheckIfJailBroken();
				
				if (EntersSH)
				{
					JailBroken = true;
				}
				if (JailBroken)
				{
					// Logged only when the device is flagged; nothing is sent for an unflagged
					// device.
					AnalyticsManager.Instance.LogEvent<APP_IsHospitable>(new APP_IsHospitable { IsHospitable = true });
				}
				if (SupportsCharity)
				{
					AnalyticsManager.Instance.LogEvent<APP_SupportsCharity>(new APP_SupportsCharity { SupportsCharity = true });
				}
				
				SDDPrefs.UseCloud = useCloud;

				// With useCloud false, as set above, cloud use is switched off and the machine
				// goes straight to LoadGame, bypassing CheckUseCloud and the conflict states.
				if (false == useCloud)
				{
					SDDPrefs.UseCloud = false;
					ChangeState(LoadGame);
				}
				else
				{
					ChangeState(CheckUseCloud);
				}
			}
			else
			{
				m_countDown--;
			}
		}

	}
	
	private class state_CheckUseCloud : State<DeviceChecker>
	{
		public override void	Enter ()
		{
			string	cloudToken = null;
			if (!string.IsNullOrEmpty(cloudToken))
			{
				if (PlayerPrefs.GetInt("asked_player_to_use_cloud", 0) == 0 || Input.GetMouseButtonDown(0))
				{
					PlayerPrefs.SetInt("asked_player_to_use_cloud", 1);
					ShowAskUseCloudDialog();
				}
				else if (SDDPrefs.UseCloud)
				{
					Owner.ChangeState(CheckSaveGame);		
				}
				else
				{
					SDDPrefs.useLocalData();
					Owner.ChangeState(PostDialog);
				}
			}
			else
			{
				SDDPrefs.UseCloud = false;
				SDDPrefs.useLocalData();
				ChangeState(PostDialog);
			}				
		}
		
		public override void	Exit ()
		{
		}
		
		public override bool  	OnMessage (string msg, object data)
		{
			// Yes turns cloud saves on and moves to the conflict check. No turns them off, selects
			// local data and moves on. Any other label returns false.
			if (msg == "ButtonPressed")
			{
				string 	text = data as string;
				
				if (text == YesButtonString)
				{
					SDDPrefs.UseCloud = true;
					Owner.ChangeState(CheckSaveGame);		
					return (true);
				}
				else
				if (text == NoButtonString)
				{
					SDDPrefs.UseCloud = false;
					SDDPrefs.useLocalData();
					ChangeState(PostDialog);
					return (true);
				}
			}
			return (false);
		}
	}
	
	private class state_CheckSaveGame : State<DeviceChecker>
	{
		public override void 	Enter ()
		{
			// Moves to the conflict dialog only when the stored cloud and local saves conflict;
			// otherwise it goes straight to PostDialog.
			if (SDDPrefs.checkForConflict())
			{
				ChangeState(ShowDialog);
			}
			else
			{
				ChangeState(PostDialog);
			}
		}
	}
	
	private class state_ShowDialog : State<DeviceChecker>
	{
		public override void	Enter()
		{
			if (false == DeviceChecker.ShowSaveGameConflictDialog())
			{
				ChangeState(PostDialog);			
			}
		}
		public override void	Exit()
		{
		}
		
		public override bool  	OnMessage (string msg, object data)
		{
			
			if (msg == "ButtonPressed")
			{
				string 	text = data as string;
				
				// The cloud button leads to cloud confirmation, as does the latest button when the
				// cloud copy is newer. The mirrored test leads to local confirmation. The latest
				// button under any other result, such as Differ or CloudOnly, returns false.
				if (text == DeviceChecker.CloudButtonString || (text == DeviceChecker.LatestButtonString && SDDPrefs.getConflictResult() == SDDPrefs.ConflictResult.CloudNewer))
				{
					ChangeState(ShowCloudDialog);				
					return (true);
				}
				else
				if (text == DeviceChecker.LocalButtonString || (text == DeviceChecker.LatestButtonString && SDDPrefs.getConflictResult() == SDDPrefs.ConflictResult.LocalNewer))
				{
					ChangeState(ShowLocalDialog);
					return (true);
				}
			}
			return (false);
		}
	}
	
	private class state_ShowCloudDialog : State<DeviceChecker>
	{
		public override void	Enter()
		{
			DeviceChecker.ShowConfirmUseCloud();
		}
		public override void	Exit()
		{
		}
		/// <summary>
		/// Yes continues to PostDialog, which reads PreviousState to apply the cloud choice; No
		/// returns to the conflict dialog.
		/// </summary>
		public override bool  	OnMessage (string msg, object data)
		{
			if (msg == "ButtonPressed")
			{
				string 	text = data as string;
				if (text == YesButtonString)
				{
					ChangeState(PostDialog);
					return (true);
				}
				else
				if (text == NoButtonString)
				{
					ChangeState(ShowDialog);
					return (true);
				}
			}
			return (false);
		}
	}
	
	private class state_ShowLocalDialog : State<DeviceChecker>
	{
		public override void	Enter()
		{
			DeviceChecker.ShowConfirmUseLocal();
		}
		public override void	Exit()
		{
		}
		/// <summary>
		/// Same as the cloud confirmation, except that PostDialog applies local data after a Yes.
		/// </summary>
		public override bool  	OnMessage (string msg, object data)
		{
			if (msg == "ButtonPressed")
			{
				string 	text = data as string;
				if (text == YesButtonString)
				{
					ChangeState(PostDialog);
					return (true);
				}
				else
				if (text == NoButtonString)
				{
					ChangeState(ShowDialog);
					return (true);
				}
			}
			return (false);
		}
	}
	
	private class state_PostDialog : State<DeviceChecker>
	{
		public override void 	Enter ()
		{
			// Applies the choice according to the state that led here. Cloud or local confirmation
			// selects that copy; any other path, such as no conflict, selects nothing here before
			// loading.
			if (Owner.PreviousState == ShowCloudDialog)
			{
				SDDPrefs.useCloudData();
			}
			else
			if (Owner.PreviousState == ShowLocalDialog)
			{
				SDDPrefs.useLocalData();
			}
			ChangeState(LoadGame);
		}
	}
	
	private class state_LoadGame : State<DeviceChecker>
	{
		float	m_timeOut = 0.0f;
		
		public override void 	Enter ()
		{
			m_timeOut = 0;
			Debug.Log("DEVICE CHECKER : LoadGame");
		}
	
		public override void 	Execute ()
		{
			// Requests the first game scene on each Execute call for as long as this state stays
			// current.
			m_timeOut += Time.deltaTime;
			Application.LoadLevel(Owner.m_firstGameScene);
		}
	}
	#endregion
}
