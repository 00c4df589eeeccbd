/*
 * Holds one battle's configuration (targets, environment, route, rewards, tutorial index, tank
 * overrides) together with the ladder mission being played. Setting LadderID resolves a LadderData
 * through the ladder manager, and LadderType and MissionTPI read from it with fallbacks when none
 * resolved. Mission completion goes through SecurePrefs: SaveMissionDetails stores the ladder id
 * and mission number, SetMissionComplete clears them and records progress, and AutoCompleteMission
 * finishes a stored daily-assignment mission and then clears the record.
 */
using UnityEngine;

/// <summary>
/// Main Battle Settings for Battle Game AB
/// </summary>
[System.Serializable]
public class BattleSettings : ScriptableObject 
{
	[HideInInspector]
	[SerializeField]
	public int m_battleRandomSeed = 15061986;

	[SerializeField]
	[HideInInspector]
	public string m_battleScene = "13-BattleScene";
	
	[SerializeField]
	public EnemyTank[] m_targets = null;

	[HideInInspector]
	[SerializeField]
	public EnvironmentData m_environment = null;
	
	[HideInInspector]
	[SerializeField]
	public int m_route = 0;
	[HideInInspector]
	[SerializeField]
	public int m_numberOfSupplies = 1;
	[SerializeField]
	[HideInInspector]
	public int m_cashReward = 0;
	[HideInInspector]
	[SerializeField]
	public int m_goldReward = 0;
	
	[HideInInspector]
	[SerializeField]
	public int m_tutorial = -1;
	
	[HideInInspector]
	[SerializeField]
	public bool m_tutorialIsNormalBattle = false;

	[SerializeField]
	[HideInInspector]
	public float m_aimOffsetAngle = 0.35f;
	
	//tanks that override the default tank
	[SerializeField]
	public PlayerTank[] m_playerTankOverrides = null;
	[SerializeField]
	[HideInInspector]
	public PlayerTank[] m_validTanks = null;


	#region Public_Properties
	public EnemyTank[] Targets 
	{
		get { return m_targets; }
		set { m_targets = value; }
	}
	
	LadderData m_ladderData = null;
	public string LadderID
	{
		get
		{
			if(m_ladderData != null)
				return m_ladderData.LadderID;
			return null;
		}
		set
		{
			// When no PersistentGameData instance exists the ladder is dropped, so LadderID then
			// reads back null.
			if(PersistentGameData.Instance != null)
				m_ladderData = PersistentGameObject.Instance.LadderManager.GetLadder(value);
			else
				m_ladderData = null;
		}
	}
	
	public LadderData.LadderMissionType LadderType
	{
		get
		{
			if(m_ladderData != null)
				return m_ladderData.LadderType;
			// Without a resolved ladder the type defaults to Ladder.
			return LadderData.LadderMissionType.Ladder;
		}
	}
	
	public int MissionTPI
	{
		get
		{
			// MissionNumber is used as an index into Missions, so it must be in range once a
			// ladder is set.
			if(m_ladderData != null)
				return m_ladderData.Missions[MissionNumber].MissionTPI;
			return -1;
		}
	}
	public int MissionNumber { get; set; }
	
	public string PostGameWinPopupID { get; set; }
	
	public string PostGameLosePopupID { get; set; }

	public static void ClearSavedMissionDetails()
	{
		SecurePrefs.DeleteKey("mission_ladder");
		SecurePrefs.DeleteKey("mission_number");
	}
	
	public static void AutoCompleteMission()
	{
		// A stored ladder with mission 2 of a DailyAssignment ladder is marked complete; any other
		// type, or a missing number (-1), is only cleared.
		string ladderId = SecurePrefs.GetString("mission_ladder", string.Empty);
		
		if(!string.IsNullOrEmpty(ladderId))
		{
			int missionNumber = SecurePrefs.GetInt("mission_number", -1);
			if(missionNumber != -1)
			{
				LadderData ladder = PersistentGameObject.Instance.LadderManager.GetLadder(ladderId);
				if (ladder.LadderType == LadderData.LadderMissionType.DailyAssignment)
				{
					SetMissionComplete(ladderId, missionNumber);
				}
			}
			// The stored record is cleared whether or not the mission was completed.
			ClearSavedMissionDetails();
		}
	}
	
	static void SaveMissionDetails(string ladderId, int missionNumber)
	{
		if(!string.IsNullOrEmpty(ladderId))
		{
			SecurePrefs.SetString("mission_ladder", ladderId);
			SecurePrefs.SetInt("mission_number", missionNumber);
		}
	}
	
	static void SetMissionComplete(string ladderId, int missionNumber)
	{
		// Clearing first prevents AutoCompleteMission from completing the same mission again
		// later.
		ClearSavedMissionDetails();
		if(PersistentGameData.Instance != null)
		{
			LadderData ladder = PersistentGameObject.Instance.LadderManager.GetLadder(ladderId);
			// The index after the finished mission is passed, so finishing mission 0 records 1.
			PersistentGameData.Instance.SetMissionComplete(ladderId, missionNumber + 1);
			if(ladder.LadderType == LadderData.LadderMissionType.DailyAssignment)
				PersistentGameData.Instance.SetDailyChallengeForTomorrow(ladderId);
			if(ladder.LadderType == LadderData.LadderMissionType.Campaign)
			{
				// For a campaign of 5 missions, finishing mission 4 gives 4 + 1 >= 5 and unlocks
				// the next tier.
				if(missionNumber +1 >= ladder.Missions.Count)
				{
					Cheats.Log("Unlocking Next Tier because Campaign was completed");
					PersistentGameData.Instance.UnlockNextTier(ladder.Tier);
				}
			}
		}
	}
	
	public void SaveMissionDetails()
	{
		// Nothing is saved unless a ladder has been resolved.
		if(LadderID != null)
		{
			SaveMissionDetails(LadderID, MissionNumber);
		}
	}
	
	public void SetMissionComplete()
	{
		if(m_ladderData != null)
		{
			int mission = MissionNumber;
			// Grindable ladders take the mission from stored progress rather than from
			// MissionNumber.
			if(LadderType == LadderData.LadderMissionType.Grindable)
				mission = PersistentGameData.Instance.GetCurrentMissionForLadder(LadderID);
		
			SetMissionComplete(LadderID, mission);
		}
	}
	
	#endregion //Public_Properties
}
