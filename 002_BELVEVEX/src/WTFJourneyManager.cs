/*
 * Extends the journey manager with game-specific state (ladder selection, navigation permissions,
 * ranks) and int-returning queries that report game state as 0/1 flags or counts. Setting
 * ActiveJourney copies the VIP, shop and back permissions from a WTFJourney, or turns all three on
 * for any other journey. BattleJustPlayed is cleared whenever a journey completes, through a
 * handler attached only while the component is enabled. GetEntryPoint gives a one-shot override
 * priority, then sends successful multiplayer challenge submissions to the results screen, and
 * otherwise defers to the base class.
 */
using MobileGameServices.DtoModels;
using UnityEngine;

public class WTFJourneyManager : JourneyManager
{
	public static WTFJourneyManager Instance
	{
		get { return JourneyManager.Instance as WTFJourneyManager; }
	}

	public string LadderId { get; set; }
	public string DailyLadderId { get; set; }
	public bool AllowBack { get; set; }
	public bool AllowVIP { get; set; }
	public bool AllowShop { get; set; }
	public bool BattleJustPlayed { get; set; }

	/// <summary>
	/// -1 means the rank is not yet known; UpdateItems runs only once both ranks hold a value other
	/// than -1, so whichever of the two is set second triggers it.
	/// </summary>
	private int m_playerRank = -1;
	public int PlayerRank 
	{ 
		get
		{
			return m_playerRank;
		}
		set
		{
			m_playerRank = value;
			if (m_oppoRank != -1)
			{
				UpdateItems();
			}
		}
	}

	private int m_oppoRank = -1;
	public int OpponentRank 
	{ 
		get
		{
			return m_oppoRank;
		}
		set
		{
			m_oppoRank = value;
			if (m_playerRank != -1)
			{
				UpdateItems();
			}
		}
	}

	[SerializeField]
	private WTFJourney m_armsDealerJourney;

	[SerializeField]
	private BattleSettings m_tutorialBattle;

	public LadderData DailiesLadder { get { return m_journeyDailiesLadder; } }

	[SerializeField]
	private LadderData m_journeyDailiesLadder;

	public string[] OverrideEntryHistory; 
	public string OverrideEntryPoint = string.Empty;

	public override Journey ActiveJourney 
	{ 
		get { return base.ActiveJourney; }
		protected set
		{
			// Any journey that is not a WTFJourney, including null, leaves all three permissions
			// on.
			WTFJourney w = value as WTFJourney;
			if (w != null)
			{
				AllowVIP = w.AllowVIP;
				AllowShop = w.AllowShop;
				AllowBack = w.AllowBack;
			}
			else
			{
				AllowVIP = true;
				AllowShop = true;
				AllowBack = true;
			}
			base.ActiveJourney = value;
		}
	}

    private void OnEnable()
    {
        OnJourneyComplete += HandleHandleOnJourneyComplete;
    }

    private void OnDisable()
    {
        OnJourneyComplete -= HandleHandleOnJourneyComplete;
    }

    private void HandleHandleOnJourneyComplete(Journey journey)
    {
        BattleJustPlayed = false;
    }

	public LadderData GetSelectedLadder()
	{
		return PersistentGameObject.Instance.LadderManager.GetLadder(LadderId);
	}

	public int WasBattleJustPlayed()
	{
		return BattleJustPlayed ? 1 : 0;
	}

	public int PlayedMissionType()
	{
        // Looks up the ladder of the mission just played and returns its LadderType enum value as
        // an int.
        LadderData LadderId = PersistentGameObject.Instance.LadderManager.GetLadder(GameResults.Instance.CurrentMissionLadderId);
        return (int)LadderId.LadderType;
	}

	public int DidPlayerWin()
	{
	    // Maps the result to 0 for a loss, 1 for a win and 2 for any other result.
	    if (GameResults.Instance.CurrentGameResult == GameResults.GameResult.Loss) return 0;
		if (GameResults.Instance.CurrentGameResult == GameResults.GameResult.Win) return 1;
		return 2;
	}

	public int HasPlayerBoughtTank()
	{
        var TankBoughtIdList = PersistentGameObject.Instance.Shop.GetOwnedItemsOfType(ShopItem.ShopItemType.Tank);
		return TankBoughtIdList.Length;
	}

	public int DoesTankNeedDelivering()
	{
		string tankBoughtId = PersistentGameData.Instance.SelectedArmsDealerTankID;
		if (PersistentGameData.Instance.IsWaitingForDelivery(tankBoughtId))
		    return 1;			
		return 0;
	}

    public static string GetTankAwaitingDelivery()
    {
        // Returns the ID of the first tank item, in GetItemsOfType order, that is waiting for
        // delivery, or null when none is.
        var tanksOwned = PersistentGameObject.Instance.Shop.GetItemsOfType(ShopItem.ShopItemType.Tank);
        foreach (var tank in tanksOwned)
        {
            if (PersistentGameData.Instance.IsWaitingForDelivery(tank.ItemID))
            {
                return tank.ItemID;
            }
        }

        return null;
    }

    public int DoesAnyTankNeedDelivering()
    {
        var tankID = GetTankAwaitingDelivery();
        if (tankID != null)
        {
            return 1;
        }

        return 0;
    }

	public int HaveDaileyBattlesReset()
	{
		return 0;
	}

	public int DaileyBattlesCompleted()
	{
		return 0;
	}

	public int ChallengeMode_CM_10_TuneUp()
	{
		// Returns 1 only when the opponent's rank number is strictly lower than the player's; with
		// both still at -1 it returns 0.
		if(OpponentRank < PlayerRank)
			return 1;
		return 0;
	}
	
	public int ChallengeMode_CM_11_Upgrades()
	{
	    return PlayerProfile.Instance.NumChallengesLost;
	}
	
	public int ChallengeMode_CM_12_Leaderboards()
	{
        return PlayerProfile.Instance.NumChallengesPlayed >= 2 ? 1 : 0;
	}

    public void PlayTutorial()
    {
        if (m_tutorialBattle != null)
        {
            MissionSettings.Instance.CurrentBattleSettings = m_tutorialBattle;
            FrontendManager.Instance.Goto("PreGameLoad");
        }
    }

	public override string GetEntryPoint(bool postGame)
	{
        // The override is consumed: it and its history are cleared after one read, so later calls
        // fall through to the normal routing.
        if (!string.IsNullOrEmpty(OverrideEntryPoint))
        {
            string val = OverrideEntryPoint;

            if (OverrideEntryHistory != null)
            {
                FrontendManager.Instance.SetHistory(OverrideEntryHistory);
                OverrideEntryHistory = null;
            }

            OverrideEntryPoint = string.Empty;
            return val;
        }

        // Applies only after a multiplayer challenge the player did not quit; an unsuccessful
        // submission still gets the base entry point.
        if (postGame && MissionSettings.Instance != null && MissionSettings.Instance.CurrentBattleSettings.LadderType == LadderData.LadderMissionType.MultiplayerChallenge && GameResults.Instance != null && !GameResults.Instance.PlayerQuit)
        {
            if (GameResults.Instance.SuccessfulChallengeSubmission)
            {
                return "ChallengeResults";
            }
            return base.GetEntryPoint(postGame);
        }

		return base.GetEntryPoint(postGame);
	}

	public static bool IsArmsDealerJourney
	{
		get
		{
            // True only when the active journey is the same object as the serialized arms dealer
            // journey.
            if (Instance == null || Instance.ActiveJourney == null || Instance.ActiveJourney != Instance.m_armsDealerJourney)
            {
                return false;
            }
            return true;
		}
	}
}
