/*
 * Fills the screen shown before a multiplayer challenge battle. EnableScreen reads a
 * PreChallengeSetupParams and, by its mode (tutorial, starting a challenge, or answering one),
 * fills in the opponent, both tanks, the enemy tank names and texture, and the leaderboard ranks.
 * Ranks and the estimated rank change arrive later through service callbacks. Releasing engage
 * spends supplies, writes the mission and opponent into MissionSettings and starts a coroutine
 * that opens the pre-game load screen. DisableScreen frees the enemy tank view that EnableScreen
 * built, and Update keeps the tune-up count label current.
 */
using MobileGameServices.DtoModels;
using Elvevik.MGS.MGSClient;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class PreChallengeScreen : MonoBehaviour, IFrontendScreen
{
	/// <summary>
	/// A rank can appear in several labels at once, so every label in RankLabels gets the same
	/// text.
	/// </summary>
	[Serializable]
	public class PlayerLeaderboardInfo
	{
		public UILabel[] RankLabels;
		public UILabel PointsLabel;
	}

    /// <summary>
    /// Static flag set once EnableScreen has handed enemy tanks to ChallengeTankView; DisableScreen
    /// deletes that view only while the flag is set, then clears it.
    /// </summary>
    public static bool m_isEnemtTextureDestory = false;

	[SerializeField]
	private GameObject[] m_initialElements;

	[SerializeField]
	private GameObject[] m_responseElements;

	[SerializeField]
	private UILabel m_localPlayerNameLabel;

	[SerializeField]
	private UILabel m_remotePlayerNameLabel;

	[SerializeField]
	private UILabel m_localTankNameLabel;

	[SerializeField]
	private UILabel m_remoteTankNameLabel;

	[SerializeField]
	private UILabel m_localTankTPILabel;

	[SerializeField]
	private UILabel m_remoteTankTPILabel;

	[SerializeField]
	private GameObject[] m_localTankTiers;

	[SerializeField]
	private GameObject[] m_remoteTankTiers;

	[SerializeField]
	private UILabel m_localTankTierLabel;

	[SerializeField]
	private UILabel m_remoteTankTierLabel;

	[SerializeField]
	private UISprite m_localTankSprite;

	[SerializeField]
	private UISprite m_remoteTankSprite;

	[SerializeField]
	private UILabel[] m_enemyTankNameLabels;

	[SerializeField]
	private UILabel[] m_remotePlayerScoreLabels;

	[SerializeField]
	private UITexture m_enemyTanksTexture;

	[SerializeField]
	private UITexture m_localPlayerFacebookImage;

	[SerializeField]
	private UITexture m_remotePlayerFacebookImage;

	[SerializeField]
	private UILabel m_tuneUpCountLabel;

	[SerializeField]
	private PlayerLeaderboardInfo m_localPlayerLBInfo;

	[SerializeField]
	private PlayerLeaderboardInfo m_remotePlayerLBInfo;

	[SerializeField]
	private UILabelLocalised m_potentialLeaderboardGain;

	[SerializeField]
	private UIButtonDisable m_engageButtonDisable;

	[SerializeField]
	private UILabel m_suppliesCountLabel;

	[SerializeField]
	private GameObject m_suppliesCountRoot;

	[SerializeField]
	private LadderData m_challengeLadder;

	[SerializeField]
	private MultiplayerChallengeSelector m_challengeSelector;

	[SerializeField]
	private ChallengeTutorialData m_tutorialData;

	/// <summary>
	/// Null when EnableScreen got no parameters of this type, in which case only the tune-up,
	/// supplies and gain labels are filled.
	/// </summary>
	private PreChallengeSetupParams m_params;

	/// <summary>
	/// The tune-up count last shown; Update compares it with the stored total every frame.
	/// </summary>
	private int m_cachedTuneUpCount;

	/// <summary>
	/// Set when engage goes ahead while tune-ups are in stock; the next Update then shows one fewer
	/// than the cached count.
	/// </summary>
	private bool m_hasSpentTuneUp;

	public void EnableScreen(IScreenSetupParams parameters)
	{
		base.gameObject.SetActive(true);

		m_cachedTuneUpCount = PersistentGameData.Instance.TotalTuneUps();

		UpdateTuneUpCountText(m_cachedTuneUpCount);
		// The gain label shows "-" until a rank change estimate arrives or the tutorial supplies
		// its value.
		m_potentialLeaderboardGain.Format("-");
		// The supplies cost is shown with an x prefix, so 3 becomes "x3"; the label's root is
		// hidden when supplies are unlimited.
		m_suppliesCountLabel.text = string.Format("x{0}", m_challengeSelector.EnergyConsumed);
		m_suppliesCountRoot.SetActive(false == SuppliesSystem.Instance.HasUnlimitedSupplies());

		m_params = null;
		if (parameters != null && parameters is PreChallengeSetupParams)
		{
			PreChallengeSetupParams @params = parameters as PreChallengeSetupParams;
			m_params = @params;
			// The local avatar is loaded in every mode, before the mode switch.
			m_challengeSelector.LoadFacebookImageOrDefault(MGS.Instance.User.FacebookID, MGS.Instance.User.AvatarURL, m_localPlayerFacebookImage);
			switch (@params.Mode)
			{
				case PreChallengeSetupParams.PreChallengeMode.Tutorial:
					// The tutorial uses the response layout but takes the opponent's details from
					// the tutorial data instead of the service.
					EnableElements(m_initialElements, enabled: false);
					EnableElements(m_responseElements, enabled: true);
					m_remotePlayerNameLabel.text = m_tutorialData.EnemyPlayerName;
					m_remotePlayerFacebookImage.mainTexture = m_tutorialData.EnemyPlayerImage;
					m_remoteTankNameLabel.text = m_tutorialData.EnemyPlayerTank.MetaData.TankName;
					m_remoteTankSprite.spriteName = m_tutorialData.EnemyPlayerTank.MetaData.AtlasImageName;
					m_remoteTankSprite.MakePixelPerfect();
					// Tiers are zero-based but labelled from 1, so tier 0 shows "C1"; only the
					// tier object whose index equals the tier is switched on.
					m_remoteTankTierLabel.text = string.Format("C{0}", m_tutorialData.EnemyPlayerTank.Tier + 1);
					m_remoteTankTPILabel.text = TankManager.Instance.GetTankTPI(m_tutorialData.EnemyPlayerTank, false).ToString();
					for (int j = 0; j < m_remoteTankTiers.Length; j++)
					{
						m_remoteTankTiers[j].SetActive(j == m_tutorialData.EnemyPlayerTank.Tier);
					}
					for (int k = 0; k < m_remotePlayerScoreLabels.Length; k++)
					{
						m_remotePlayerScoreLabels[k].text = m_tutorialData.ChallengeScore.ToString();
					}
					m_potentialLeaderboardGain.Format(m_tutorialData.ChallengePointsRewarded);
					break;
				case PreChallengeSetupParams.PreChallengeMode.Initial:
					EnableElements(m_initialElements, enabled: true);
					EnableElements(m_responseElements, enabled: false);

					// Set opponent name
					m_remotePlayerNameLabel.text = m_params.EnemyPlayer.DisplayName;
					// Won't know this until opponent selected the first target
					m_remoteTankNameLabel.text = "Unknown";

					// Texture for opponent's Facebook image
					m_challengeSelector.LoadFacebookImageOrDefault(m_params.EnemyPlayer.FacebookID, m_params.EnemyPlayer.AvatarURL, m_remotePlayerFacebookImage);

					// The estimate arrives later through this callback; on failure the label keeps
					// its "-".
					MGS.Instance.Challenges.GetRankChangeEstimate("default", m_params.EnemyPlayer.Id, delegate (IMGSResult<PlayerRankChange> result)
					{
						if (result.Status == MGSResultStatus.Success)
						{
							m_potentialLeaderboardGain.Format(result.Value.Delta);
						}
					});
					break;
				case PreChallengeSetupParams.PreChallengeMode.Response:
					{
						EnableElements(m_initialElements, enabled: false);
						EnableElements(m_responseElements, enabled: true);

						// The opponent is the first participant whose id differs from the local
						// user's id.
						ChallengeParticipantDTO otherParticipant = m_params.ActiveChallenge.Participants.Find((ChallengeParticipantDTO p) => p.User.Id != MGS.Instance.User.Id);
						m_remotePlayerNameLabel.text = otherParticipant.User.DisplayName;

						// Texture for opponent's Facebook image
						m_challengeSelector.LoadFacebookImageOrDefault(otherParticipant.User.FacebookID, otherParticipant.User.AvatarURL, m_remotePlayerFacebookImage);

						for (int i = 0; i < m_remoteTankTiers.Length; i++)
						{
							m_remoteTankTiers[i].SetActive(i == m_params.RemoteTank.Tier);
						}
						m_remoteTankTierLabel.text = string.Format("C{0}", m_params.RemoteTank.Tier + 1);
						m_remoteTankNameLabel.text = m_params.RemoteTank.MetaData.TankName;
						m_remoteTankSprite.spriteName = m_params.RemoteTank.MetaData.AtlasImageName;
						m_remoteTankSprite.MakePixelPerfect();
						// In a response the opponent's TPI and score come precomputed in the
						// parameters, whereas the tutorial computes the TPI from its tank.
						m_remoteTankTPILabel.text = m_params.RemoteTankTPI.ToString();
						for (int j = 0; j < m_remotePlayerScoreLabels.Length; j++)
						{
							m_remotePlayerScoreLabels[j].text = m_params.RemotePlayerScore.ToString();
						}

						MGS.Instance.Challenges.GetRankChangeEstimate("default", otherParticipant.User.Id, delegate (IMGSResult<PlayerRankChange> result)
						{
							if (result.Status == MGSResultStatus.Success)
							{
								m_potentialLeaderboardGain.Format(result.Value.Delta);
							}
						});
						break;
					}
			}

			// The tutorial uses its fixed opponents and the other modes use the ones passed in;
			// OnEngageReleased makes the same choice for the battle targets.
			EnemyTank[] array = (m_params.Mode == PreChallengeSetupParams.PreChallengeMode.Tutorial) ? m_tutorialData.Opponents : m_params.Enemies;

            ChallengeTankView.Instance.EnemyChallengeTanks = array;
            m_enemyTanksTexture.mainTexture = ChallengeTankView.Instance.EnemyTankTexture;

            // Tells DisableScreen to delete the enemy tank view created just above.
            PreChallengeScreen.m_isEnemtTextureDestory = true;

			PlayerTank currentTank = PersistentGameData.Instance.CurrentTank;
			m_localPlayerNameLabel.text = MGS.Instance.User.DisplayName;
			m_localTankNameLabel.text = currentTank.MetaData.TankName;
			m_localTankTPILabel.text = TankManager.Instance.GetTankTPI(currentTank).ToString();
			m_localTankSprite.spriteName = currentTank.MetaData.AtlasImageName;
			m_localTankSprite.MakePixelPerfect();
			m_localTankTierLabel.text = string.Format("C{0}", currentTank.Tier + 1);
			for (int k = 0; k < m_localTankTiers.Length; k++)
			{
				m_localTankTiers[k].SetActive(k == currentTank.Tier);
			}
			// Names are read from array by the same index, so the array must hold at least as many
			// tanks as there are name labels.
			for (int l = 0; l < m_enemyTankNameLabels.Length; l++)
			{
				m_enemyTankNameLabels[l].text = array[l].MetaData.TankName;
			}
			// Runs after all other setup; it resets the leaderboard labels to "-" and then
			// requests fresh values.
			UpdateLeaderboardInfo();
		}
	}

    public void EnterScreen()
	{
		// The deal bar is switched off while this screen is shown.
		ToolBar.Instance.DealBar.State = BeginnerDealBar.BarState.Off;
	}

	public void ExitScreen()
	{
		// Turns back on the back and store buttons that OnEngagePressed turns off.
		ToolBar.Instance.BackButtonEnabled = true;
		ToolBar.Instance.StoreButtonEnabled = true;
	}

	public void DisableScreen()
	{
		base.gameObject.SetActive(false);

        // The flag is cleared after deleting, so a second disable without a new EnableScreen
        // deletes nothing.
        if (PreChallengeScreen.m_isEnemtTextureDestory)
        {
            ChallengeTankView.Instance.DeleteEnemyTank();
            PreChallengeScreen.m_isEnemtTextureDestory = false;
        }
	}

	public void PlayEnterAnimation()
	{
	}

	public void PlayExitAnimation()
	{
	}

	private void EnableElements(GameObject[] elements, bool enabled)
	{
		for (int i = 0; i < elements.Length; i++)
		{
			elements[i].SetActive(enabled);
		}
	}

    /// <summary>
    /// Back and store stay blocked until the release decides: a failed supplies check turns them
    /// back on, while a successful one leaves them off as the battle loads.
    /// </summary>
    private void OnEngagePressed(GameObject button)
	{
		ToolBar.Instance.BackButtonEnabled = false;
		ToolBar.Instance.StoreButtonEnabled = false;
	}

	private void OnEngageReleased(GameObject button)
	{
		// Check if the player has enough supplies to challenge
		if (SuppliesSystem.Instance.HasEnoughEnergy(m_challengeSelector.EnergyConsumed))
		{
			m_engageButtonDisable.Enabled = false;
			SuppliesSystem.Instance.DecrementEnergy(m_challengeSelector.EnergyConsumed);
			// Only a flag is set here; Update shows the cached count minus one on the next frame,
			// whatever the stored total reads then.
			if (PersistentGameData.Instance.TotalTuneUps() > 0)
			{
				m_hasSpentTuneUp = true;
			}

			// Integer Random.Range excludes its upper bound, so index runs from 0 to Count - 1;
			// with an empty mission list the index is 0 and the lookup throws.
			int index = UnityEngine.Random.Range(0, m_challengeLadder.Missions.Count);
			LadderMissionData mission = m_challengeLadder.Missions[index];
			BattleSettings battleSettings = mission.GetBattleSettings(m_challengeLadder.LadderID, index);
			// The battle targets are the same opponents whose names were shown on this screen.
			battleSettings.m_targets = ((m_params.Mode == PreChallengeSetupParams.PreChallengeMode.Tutorial) ? m_tutorialData.Opponents : m_params.Enemies);
			MissionSettings.Instance.CurrentBattleSettings = battleSettings;
			// At most one of ChallengedUser and ActiveChallenge is set: the user when starting a
			// challenge, the existing challenge when answering one, and neither in the tutorial.
			if (m_params.Mode == PreChallengeSetupParams.PreChallengeMode.Initial)
			{
				MissionSettings.Instance.ActiveChallenge = null;
				MissionSettings.Instance.ChallengedUser = m_params.EnemyPlayer;
			}
			else if (m_params.Mode == PreChallengeSetupParams.PreChallengeMode.Response)
			{
				MissionSettings.Instance.ChallengedUser = null;
				MissionSettings.Instance.ActiveChallenge = m_params.ActiveChallenge;
			}
			else if (m_params.Mode == PreChallengeSetupParams.PreChallengeMode.Tutorial)
			{
				MissionSettings.Instance.ChallengedUser = null;
				MissionSettings.Instance.ActiveChallenge = null;
			}
            if (AnalyticsManager.Instance != null)
            {
                if (m_params != null && m_params.Mode == PreChallengeSetupParams.PreChallengeMode.Tutorial)
                {
                    AnalyticsManager.Instance.LogEvent<UM_StartChalModeTutorialBattle>(new UM_StartChalModeTutorialBattle());
                }
                // IsFirstRound is true only in Initial mode.
                AnalyticsManager.Instance.LogEvent<UM_LoadChallengeBattle>(new UM_LoadChallengeBattle
                {
                    IsTunedUp = PlayerProfile.Instance.CurrentTank.TuneUpIsActive,
                    IsFirstRound = (m_params.Mode == PreChallengeSetupParams.PreChallengeMode.Initial)
                });
            }
			RalletecMobileAnalyticsManager.ISChallengeMode = true;
			// These take the points label text as displayed, so they hold "-" if the leaderboard
			// callbacks have not yet filled the labels.
			RalletecMobileAnalyticsManager.localPlayerPoint = m_localPlayerLBInfo.PointsLabel.text;
			RalletecMobileAnalyticsManager.RemontPlayerPoint = m_remotePlayerLBInfo.PointsLabel.text;

			// The screen change waits in LoadBattle until the toolbar has finished animating the
			// supplies.
			StartCoroutine(LoadBattle());
		}
		else
		{
			ToolBar.Instance.BackButtonEnabled = true;
			ToolBar.Instance.StoreButtonEnabled = true;
            if (AnalyticsManager.Instance != null)
            {
                AnalyticsManager.Instance.LogEvent<GAME_RanOutOfSupplies>(new GAME_RanOutOfSupplies
                {
                    PlayerLevel = PersistentGameData.Instance.PlayerLevel,
                    GoldAvaliable = PersistentGameData.Instance.Gold
                });
            }
			// With too little energy nothing is spent, the toolbar buttons come back and the
			// supplies popup opens.
			SuppliesPopup suppliesPopup = (SuppliesPopup)PopupManager.Instance.CreatePopUpMessage("Supplies");
		}
	}

	/// <summary>
	/// Yields one frame at a time until the toolbar's supplies animation ends, then waits half a
	/// second more before going to "PreGameLoad".
	/// </summary>
	private IEnumerator LoadBattle()
	{
		while (!ToolBar.Instance.HasFinishedAnimatingSupplies)
		{
			yield return false;
		}
		yield return new WaitForSeconds(0.5f);

		FrontendManager.Instance.Goto("PreGameLoad");
	}
	
	private void Update()
	{
		// Update does nothing until the persistent data instance exists.
		if (PersistentGameData.Instance == null)
		{
			return;
		}
		// After spending, the label shows the cached count minus one once, so 3 becomes 2. Later
		// frames compare against the stored total and redraw only when it differs from the cache.
		if (m_hasSpentTuneUp)
		{
			UpdateTuneUpCountText(m_cachedTuneUpCount - 1);
			m_hasSpentTuneUp = false;
		}
		else
		{
			int tuneUpCount = PersistentGameData.Instance.TotalTuneUps();
			if (tuneUpCount != m_cachedTuneUpCount)
			{
				m_cachedTuneUpCount = tuneUpCount;
				UpdateTuneUpCountText(m_cachedTuneUpCount);
			}
		}
	}

	private void UpdateTuneUpCountText(int tuneUpCount)
	{
		m_tuneUpCountLabel.text = tuneUpCount.ToString();
	}

	/// <summary>
	/// Resets both ranks in WTFJourneyManager to -1 and all labels to "-" before any request, so
	/// values from an earlier challenge never show while new ones load.
	/// </summary>
	private void UpdateLeaderboardInfo()
	{
		WTFJourneyManager.Instance.PlayerRank = -1;
		WTFJourneyManager.Instance.OpponentRank = -1;

		for (int j = 0; j < m_localPlayerLBInfo.RankLabels.Length; j++)
		{
			m_localPlayerLBInfo.RankLabels[j].text = "-";
		}
		m_localPlayerLBInfo.PointsLabel.text = "-";

		for (int k = 0; k < m_remotePlayerLBInfo.RankLabels.Length; k++)
		{
			m_remotePlayerLBInfo.RankLabels[k].text = "-";
		}
		m_remotePlayerLBInfo.PointsLabel.text = "-";

		switch (m_params.Mode)
		{
			// The tutorial shows 0 points for the local player and its fixed points for the
			// opponent; ranks stay "-".
			case PreChallengeSetupParams.PreChallengeMode.Tutorial:
                {
                    m_localPlayerLBInfo.PointsLabel.text = "0";
                    m_remotePlayerLBInfo.PointsLabel.text = m_tutorialData.OpponentsChallengePoints.ToString();
                }
			break;
			case PreChallengeSetupParams.PreChallengeMode.Initial:
                UpdateLeaderboardInfo(MGS.Instance.User, m_params.EnemyPlayer);
            break;
			case PreChallengeSetupParams.PreChallengeMode.Response:
                {
                    ChallengeParticipantDTO otherParticipant = m_params.ActiveChallenge.Participants.Find((ChallengeParticipantDTO p) => p.User.Id != MGS.Instance.User.Id);
                    UpdateLeaderboardInfo(MGS.Instance.User, otherParticipant.User);
                }
            break;
		}
	}
	
	/// <summary>
	/// Sends two independent requests to the ranked leaderboard: the local side through GetMyScore
	/// and the opponent by id. Each callback fills its labels and its rank in WTFJourneyManager
	/// only on success with an entry; otherwise the "-" placeholders stay.
	/// </summary>
	private void UpdateLeaderboardInfo(LimitedUserDTO localPlayer, LimitedUserDTO remotePlayer)
	{
		MGS.Instance.Leaderboards.GetMyScore(m_challengeSelector.RankedLeaderboardGUID, delegate (LeaderboardRecord myRecord, bool success, MGSStatusCode code)
		{
			if (success && myRecord.Entry != null)
			{
				for (int k = 0; k < m_localPlayerLBInfo.RankLabels.Length; k++)
				{
					m_localPlayerLBInfo.RankLabels[k].text = myRecord.Entry.Rank.ToString();
				}
				m_localPlayerLBInfo.PointsLabel.text = myRecord.Entry.Value.ToString();
				WTFJourneyManager.Instance.PlayerRank = myRecord.Entry.Rank;
			}
		});
		MGS.Instance.Leaderboards.GetUserScore(m_challengeSelector.RankedLeaderboardGUID, remotePlayer.Id, delegate (LeaderboardRecord opponentRecord, bool success, MGSStatusCode code)
		{
			if (success && opponentRecord.Entry != null)
			{
				for (int j = 0; j < m_remotePlayerLBInfo.RankLabels.Length; j++)
				{
					m_remotePlayerLBInfo.RankLabels[j].text = opponentRecord.Entry.Rank.ToString();
				}
				m_remotePlayerLBInfo.PointsLabel.text = opponentRecord.Entry.Value.ToString();
				WTFJourneyManager.Instance.OpponentRank = opponentRecord.Entry.Rank;
			}
		});
	}

	/// <summary>
	/// Opens the tune-up popup and, when persistent data exists, sends a Challenge analytics event.
	/// </summary>
	private void OnTuneUpPressed()
	{
        PopupManager.Instance.CreatePopUpMessage("TuneUpPopup");

        if (PersistentGameData.Instance != null)
        {
            Debug.Log("Challenge_Tuneup");

            string clicked = PersistentGameData.Instance.TotalTuneUps().ToString();

            RalletecMobileAnalyticsManager.getInstance().SendEvent("Challenge", "TuneUp;" + string.Empty + ";" + string.Empty + ";" + string.Empty + ";" + string.Empty + ";" + string.Empty + ";" + string.Empty + ";" + string.Empty + ";" + string.Empty + ";" + string.Empty + ";" + string.Empty, string.Empty, string.Empty, string.Empty);
            Cheats.Log("LOSS");
        }
	}
}
