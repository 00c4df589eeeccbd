/*
 * Frontend screen that lists the player's challenges, shows the selected tank and the ranked
 * leaderboard position, and starts or resumes challenges. EnableScreen subscribes to
 * ChallengeRefresher results and DisableScreen unsubscribes and destroys the buttons. EnterScreen
 * resets labels, requests challenges and builds the list of owned tanks. UpdateChallenges either
 * adds a tutorial button while the challenge journey is live or asks ChallengeRefresher for data.
 * OnChallengesReceived then filters and sorts the challenges and reuses or creates one
 * ChallengeButton per challenge id. Update auto-refreshes on a timer and marks buttons visible by
 * clip range, and presses route to the results or PreChallenge screen by state.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using DtoModels = MobileGameServices.DtoModels;
using MobileGameServices.DtoModels;
using Elvevik.MGS.MGSClient;

public class ChallengeMode : MonoBehaviour, IFrontendScreen, IJourneyDropCrumb
{
	#region Exposed To Editor
	[SerializeField]
	private ChallengeButton m_challengeButtonPrefab = null;

	[SerializeField]
	private MultiplayerChallengeSelector m_challengeSelector;

	[SerializeField]
	private UIGrid m_challengesGrid = default(UIGrid);

	[SerializeField]
	private UIDraggablePanel m_challengesDragPanel = default(UIDraggablePanel);

	/// <summary>
	/// Seconds compared against m_timeOnScreen in Update; reaching it triggers UpdateChallenges and
	/// restarts the count.
	/// </summary>
	[SerializeField]
	private float m_timeUntilAutoRefresh = 30.0f;

	[SerializeField]
	private UILabelLocalised m_currentTankLabel = default(UILabelLocalised);

	[SerializeField]
	private UILabel m_currentTankTPI = default(UILabel);

	[SerializeField]
	private UILabel m_currentTankTier = default(UILabel);

	[SerializeField]
	private GameObject[] m_tierRoots = default(GameObject[]);

	[SerializeField]
	private UISprite m_currentTankClass = default(UISprite);

	[SerializeField]
	private UITexture m_challengeTankTexture = default(UITexture);

	[SerializeField]
	private GameObject m_challengesLoadingSpinner = default(GameObject);

	[SerializeField]
	private UILabel m_noChallengesLabel = default(UILabel);

	[SerializeField]
	private UILabel[] m_leaderboardPositionLabel = default(UILabel[]);

	[SerializeField]
	private UILabel m_leaderboardPointsLabel = default(UILabel);

	[SerializeField]
	private GameObject m_failedToGetChallengesRoot = default(GameObject);

	[SerializeField]
	private WTFJourney m_challengeJourney;

	[SerializeField]
	ChallengeTutorialData m_challengeTutorialData;

	[SerializeField]
	private UIButtonDisable m_matchmakingButtonDisable;

	[SerializeField]
	private UIButtonDisable m_leaderboardsButtonDisable;

	#endregion

	/// <summary>
	/// One button per challenge id, kept across refreshes and cleared only in DisableScreen.
	/// </summary>
	private List<ChallengeButton> m_challengeButtons;
	private List<PlayerTank> m_boughtTanks;
	/// <summary>
	/// Index into m_boughtTanks for the tank scroll buttons.
	/// </summary>
	private int m_currentSelectedTank;

	private float m_timeOnScreen;

	[SerializeField]
	private JourneyBreadcrumb m_screenCrumb;
	JourneyBreadcrumb IJourneyDropCrumb.Breadcrumb
	{
		get
		{
			return m_screenCrumb;
		}
	}

	/// <summary>
	/// True while the challenge journey is live; every path then uses the tutorial data instead of
	/// server challenges.
	/// </summary>
	private bool IsChallengeJourney
	{
		get
		{
			return WTFJourneyManager.Instance.LiveJourneys.Contains(m_challengeJourney);
		}
	}

	/**
	  * IFrontendScreen methods
	  */
	#region IFrontendScreen

	public void EnableScreen(IScreenSetupParams parameters)
	{
		gameObject.SetActive(true);

		// Paired with the removal in DisableScreen so results don't reach a hidden screen.
		ChallengeRefresher.Instance.OnChallengesReceived += OnChallengesReceived;

		// Seeing this screen clears the challenge notification flag
		var playerData = PersistentGameData.Instance;
		playerData.HasChallengeNotifications = false;
	}

	public void EnterScreen()
	{
		if (AnalyticsManager.Instance != null)
		{
			AnalyticsManager.Instance.LogEvent(new UM_EnterChalModeScreen());
		}

		RefreshTankInfo();

		// Created here because UpdateChallenges reads its Count just below.
		if (m_challengeButtons == null)
		{
			m_challengeButtons = new List<ChallengeButton>();
		}

		// Placeholders until the UpdateLeaderboardInfo callback fills in a real rank and points.
		for (int i = 0; i < m_leaderboardPositionLabel.Length; ++i)
		{
			m_leaderboardPositionLabel[i].text = "-";
		}

		m_leaderboardPointsLabel.text = "-";

		m_timeOnScreen = 0; // Keeps track of how long we've been on the screen so we know when to auto-refresh

		UpdateChallenges();

		m_boughtTanks = new List<PlayerTank>();

		Shop shop = PersistentGameObject.Instance.Shop;
		PlayerTank[] allTanks = TankManager.Instance.Tanks;
		for (int i = 0; i < allTanks.Length; ++i)
		{
			// A tank counts as owned when the shop does not sell it or it has already been bought.
			bool isPurchased = !shop.IsPurchasable(allTanks[i].ShopId) || shop.IsPurchased(allTanks[i].ShopId);
			if (isPurchased)
			{
				m_boughtTanks.Add(allTanks[i]);
			}
		}

		// During the tutorial journey both buttons are switched off.
		m_matchmakingButtonDisable.Enabled = !IsChallengeJourney;
		m_leaderboardsButtonDisable.Enabled = !IsChallengeJourney;

		// Sort the tanks according to our tank class comparison
		m_boughtTanks.Sort(TankManager.TankSortComparison);

		// IndexOf gives -1 when the current tank is not in the list; the scroll handlers then step
		// to the last entry (left) or the first (right).
		m_currentSelectedTank = m_boughtTanks.IndexOf(PersistentGameData.Instance.CurrentTank);

		m_challengeTankTexture.mainTexture = ChallengeTankView.Instance.LocalTankTexture;

		ToolBar.Instance.DealBar.State = BeginnerDealBar.BarState.Off;
	}

	public void ExitScreen()
	{

	}

	public void DisableScreen()
	{
		ChallengeRefresher.Instance.OnChallengesReceived -= OnChallengesReceived;
		ClearExistingChallengeEntries();

		gameObject.SetActive(false);
	}

	public void PlayEnterAnimation()
	{

	}

	public void PlayExitAnimation()
	{

	}

	#endregion

	/**
	  * NGUI Controls events
	  */
	#region NGUI Events

	private void OnFindChallengerPressed(GameObject button)
	{
		StartNewChallenge();
	}

	private void OnMyTanksPressed(GameObject button)
	{
		FrontendManager.Instance.Goto("MyTanks");
	}

	private void OnLeaderboardsPressed(GameObject button)
	{
		FrontendManager.Instance.Goto("ChallengeLeaderboard");
	}

	private void OnScrollTankLeftPressed(GameObject button)
	{
		--m_currentSelectedTank;
		// Wraps around: with three tanks, index 0 goes to -1 and then to 2.
		if (m_currentSelectedTank < 0)
		{
			m_currentSelectedTank = m_boughtTanks.Count - 1;
		}

		ChangeTank(m_boughtTanks[m_currentSelectedTank]);
	}

	private void OnScrollTankRightPressed(GameObject button)
	{
		++m_currentSelectedTank;
		// Wraps around: with three tanks, index 2 goes to 3 and then to 0.
		if (m_currentSelectedTank >= m_boughtTanks.Count)
		{
			m_currentSelectedTank = 0;
		}

		ChangeTank(m_boughtTanks[m_currentSelectedTank]);
	}

	private void OnRefreshPressed(GameObject button)
	{
		// Restarting the timer pushes the next auto-refresh a full interval past this manual one.
		m_timeOnScreen = 0.0f;
		UpdateChallenges();
	}

	#endregion

	/**
	  * Internal helper methods
	  */
	#region Internal Methods

	private void Update()
	{
		if (!gameObject.activeSelf)
		{
			return;
		}

		m_timeOnScreen += Time.deltaTime;
		// Auto-refresh is skipped during the tutorial journey, so the single tutorial button is
		// not rebuilt.
		if (m_timeOnScreen >= m_timeUntilAutoRefresh && !IsChallengeJourney)
		{
			m_timeOnScreen = 0.0f;
			UpdateChallenges();
		}

		// Runs every frame; ChallengeButton.IsVisible only reacts to changes, so avatars load and
		// release as rows scroll in and out of the clip area.
		if (m_challengeButtons != null && m_challengeButtons.Count > 0 && !IsChallengeJourney)
		{
			UpdateVisibility();
		}
	}

	private void ClearExistingChallengeEntries()
	{
		if (m_challengeButtons != null)
		{
			for (int i = 0; i < m_challengeButtons.Count; ++i)
			{
				// Destroying each button runs its OnDestroy, which releases any avatar it still
				// holds.
				Destroy(m_challengeButtons[i].gameObject);
			}
			m_challengeButtons.Clear();
		}
	}

	private void UpdateVisibility()
	{
		for (int i = 0; i < m_challengeButtons.Count; ++i)
		{
			if (m_challengeButtons[i] != null)
			{
				m_challengeButtons[i].IsVisible = Utilities.IsWidgetWithinClipRange(m_challengesDragPanel.panel, m_challengeButtons[i].CachedTransform);
			}
		}
	}

	private void UpdateChallenges()
	{
		// Tutorial path: adds a button filled from m_challengeTutorialData and makes no server
		// request.
		if (IsChallengeJourney)
		{
			m_challengesLoadingSpinner.SetActive(false);
			m_noChallengesLabel.enabled = false;
			m_failedToGetChallengesRoot.SetActive(false);

			ChallengeButton button = Instantiate(m_challengeButtonPrefab) as ChallengeButton;
			button.ChallengePressed += OnChallengeButtonPressed;
			button.CachedTransform.parent = m_challengesGrid.transform;
			button.CachedTransform.localScale = Vector3.one;
			button.CachedTransform.localPosition = Vector3.zero;
			button.TutorialData = m_challengeTutorialData;
			m_challengeButtons.Add(button);

			// Repositions the grid and drag panel after the new child is added.
			Utilities.Reset(m_challengesDragPanel, m_challengesGrid, null);

			m_leaderboardPointsLabel.text = "0";
			return;
		}

		UpdateLeaderboardInfo();

		// The spinner shows only while no buttons exist, so rows from earlier results stay visible
		// during a refresh.
		m_challengesLoadingSpinner.SetActive(m_challengeButtons.Count == 0);
		m_noChallengesLabel.enabled = false;
		m_failedToGetChallengesRoot.SetActive(false);
		// Results come back through OnChallengesReceived.
		ChallengeRefresher.Instance.GetChallenges();
	}

	private void OnChallengesReceived(List<ChallengeDTO> challenges, bool successful)
	{
		if (IsChallengeJourney)
		{
			return;
		}

		m_challengesLoadingSpinner.SetActive(false);

		if (successful)
		{
			// Sorted first so that new buttons are appended in SortChallenges order.
			challenges.Sort(SortChallenges);

			// Based on the count before filtering, so challenges skipped below still hide this
			// label.
			m_noChallengesLabel.enabled = challenges.Count == 0;
			for (int i = 0; i < challenges.Count; ++i)
			{
				// In WaitingForOponents the participant found here is the local user, and the
				// challenge is skipped until that user has a turn.
				if (challenges[i].CurrentState == MobileGameServices.DtoModels.ChallengeDTO.ParticipantState.WaitingForOponents)
				{
					var otherPlayer = challenges[i].Participants.Find(p => p.User.Id == MGS.Instance.User.Id);
					var otherPlayerTurns = otherPlayer.Turns;
					if (otherPlayerTurns == null || otherPlayerTurns.Count == 0)
					{
						continue;
					}
				}
				else if (challenges[i].CurrentState == MobileGameServices.DtoModels.ChallengeDTO.ParticipantState.WaitingForTurn)
				{
					// In WaitingForTurn the challenge is skipped when no participant has a
					// non-null user other than the local one, or when that opponent has no turns
					// yet.
					var otherPlayer = challenges[i].Participants.Find(p => p.User != null && p.User.Id != MGS.Instance.User.Id);
					if (otherPlayer == null)
					{
						continue;
					}
					var otherPlayerTurns = otherPlayer.Turns;
					if (otherPlayerTurns == null || otherPlayerTurns.Count == 0)
					{
						continue;
					}
				}

				// Matched by Id. Buttons are not removed here, so a challenge missing from a later
				// result keeps its earlier button.
				ChallengeButton button = m_challengeButtons.Find(existing => existing.Challenge.Id == challenges[i].Id);
				if (button == null)
				{
					button = Instantiate(m_challengeButtonPrefab) as ChallengeButton;
					button.ChallengePressed += OnChallengeButtonPressed;
					button.CachedTransform.parent = m_challengesGrid.transform;
					button.CachedTransform.localScale = Vector3.one;
					button.CachedTransform.localPosition = Vector3.zero;
					m_challengeButtons.Add(button);
				}

				button.Challenge = challenges[i];
			}

			Utilities.Reset(m_challengesDragPanel, m_challengesGrid, null);
		}
		else
		{
			// On failure the existing buttons stay and the failure widget is shown.
			m_failedToGetChallengesRoot.SetActive(true);
		}
	}


	private void UpdateLeaderboardInfo()
	{
		// Asynchronous; when the call fails or returns no entry, the labels keep their "-"
		// placeholders.
		MGS.Instance.Leaderboards.GetMyScore(m_challengeSelector.RankedLeaderboardGUID, (MobileGameServices.DtoModels.LeaderboardRecord leaderboardRecord, bool success, Elvevik.MGS.MGSClient.MGSStatusCode code) =>
		{
			if (success && leaderboardRecord != null && leaderboardRecord.Entry != null)
			{
				for (int i = 0; i < m_leaderboardPositionLabel.Length; ++i)
				{
					m_leaderboardPositionLabel[i].text = leaderboardRecord.Entry.Rank.ToString();
				}

				m_leaderboardPointsLabel.text = leaderboardRecord.Entry.Value.ToString();
			}
		});
	}

	private void StartNewChallenge()
	{
		// Asks for one participant, so result.Value[0] becomes the enemy player.
		MGS.Instance.Challenges.FindParticipants(1, (result) =>
		{
			if (result.Status == Elvevik.MGS.MGSClient.MGSResultStatus.Success)
			{
				EnemyTank[] eligibleTanks = m_challengeSelector.GetChallengeTanks();
				// Fewer than two eligible enemy tanks aborts the new challenge.
				if (eligibleTanks.Length < 2)
				{
					Cheats.Log("Not enough eligible enemy tanks were found. Aborting.", false, true);
					return;
				}

				PreChallengeSetupParams challengeParams = new PreChallengeSetupParams();
				challengeParams.Enemies = eligibleTanks;
				challengeParams.Mode = PreChallengeSetupParams.PreChallengeMode.Initial;
				challengeParams.EnemyPlayer = result.Value[0].User;

				FrontendManager.Instance.Goto("PreChallenge", challengeParams);
			}
		});
	}

	private void OnChallengeButtonPressed(ChallengeButton challengeButton)
	{
		// In the tutorial journey the button has no real challenge, so PreChallenge opens in
		// Tutorial mode with no participant data.
		if (IsChallengeJourney)
		{
			PreChallengeSetupParams challengeParams = new PreChallengeSetupParams();
			challengeParams.Mode = PreChallengeSetupParams.PreChallengeMode.Tutorial;
			FrontendManager.Instance.Goto("PreChallenge", challengeParams);
			return;
		}

		ChallengeParticipantDTO ourParticipant = challengeButton.Challenge.Participants.Find(p => p.User.Id == MGS.Instance.User.Id);
		ChallengeParticipantDTO otherParticipant = challengeButton.Challenge.Participants.Find(p => p.User.Id != MGS.Instance.User.Id);
		switch (challengeButton.ChallengeState)
		{
			case MobileGameServices.DtoModels.ChallengeDTO.ParticipantState.Finished:
			case MobileGameServices.DtoModels.ChallengeDTO.ParticipantState.ResultsAcknowledged:
				// ChallengeResultsScreenParams.Instance is shared, so the metadata fields are
				// nulled first to keep values from an earlier challenge out when a participant has
				// no turns.
				ChallengeResultsScreenParams completeMatchParams = ChallengeResultsScreenParams.Instance;
				completeMatchParams.State = ChallengeResultsScreenParams.ResultState.Complete;

				completeMatchParams.LocalPlayer = ourParticipant.User;
				completeMatchParams.RemotePlayer = otherParticipant.User;

				completeMatchParams.LocalMetaData = null;
				completeMatchParams.RemoteMetaData = null;
				if (ourParticipant.Turns != null && ourParticipant.Turns.Count > 0)
				{
					// Only the first turn of each participant is read.
					completeMatchParams.LocalMetaData = MultiplayerChallengeSelector.DeserializeChallenge(ourParticipant.Turns[0].MetaData);
					completeMatchParams.LocalPlayerScore = ourParticipant.Turns[0].Score;
				}
				if (otherParticipant.Turns != null && otherParticipant.Turns.Count > 0)
				{
					completeMatchParams.RemoteMetaData = MultiplayerChallengeSelector.DeserializeChallenge(otherParticipant.Turns[0].MetaData);
					completeMatchParams.RemotePlayerScore = otherParticipant.Turns[0].Score;
				}

				completeMatchParams.Result = challengeButton.Challenge.ResultState;
				completeMatchParams.RelatedChallenge = challengeButton.Challenge;

				FrontendManager.Instance.Goto("ChallengeResults");
				break;
			case MobileGameServices.DtoModels.ChallengeDTO.ParticipantState.WaitingForOponents:
				ChallengeResultsScreenParams inProgressMatchParams = ChallengeResultsScreenParams.Instance;
				inProgressMatchParams.State = ChallengeResultsScreenParams.ResultState.InProgress;

				inProgressMatchParams.LocalPlayer = ourParticipant.User;
				inProgressMatchParams.RemotePlayer = otherParticipant.User;

				// In WaitingForOponents the local turn list was checked to be non-empty when the button
				// was made. The remote fields are not reset, so they can hold values from an
				// earlier use of the shared Instance.
				inProgressMatchParams.LocalMetaData = MultiplayerChallengeSelector.DeserializeChallenge(ourParticipant.Turns[0].MetaData);
				inProgressMatchParams.LocalPlayerScore = ourParticipant.Turns[0].Score;

				FrontendManager.Instance.Goto("ChallengeResults");
				break;
			case MobileGameServices.DtoModels.ChallengeDTO.ParticipantState.WaitingForTurn:
				// OnChallengesReceived only keeps WaitingForTurn entries whose opponent has
				// at least one turn, so Turns[0] exists here.
				MultiplayerChallengeSelector.ChallengeMetaData remoteChallenge = MultiplayerChallengeSelector.DeserializeChallenge(otherParticipant.Turns[0].MetaData);
				// The enemy list is rebuilt from the deserialized metadata before it is passed to
				// PreChallenge.
				remoteChallenge.Enemies = m_challengeSelector.GetChallengeTanks(remoteChallenge);

				PreChallengeSetupParams prechallengeParams = new PreChallengeSetupParams();
				prechallengeParams.RemoteTank = remoteChallenge.ChallengerTank;
				prechallengeParams.RemoteTankTPI = remoteChallenge.ChallengerTankTPI;
				prechallengeParams.Enemies = remoteChallenge.Enemies;
				prechallengeParams.Mode = PreChallengeSetupParams.PreChallengeMode.Response;
				prechallengeParams.ActiveChallenge = challengeButton.Challenge;
				prechallengeParams.RemotePlayerScore = otherParticipant.Turns[0].Score;

				FrontendManager.Instance.Goto("PreChallenge", prechallengeParams);
				break;
		}
	}

	private void ChangeTank(PlayerTank nextPlayerTank)
	{
		// The selection is saved first because RefreshTankInfo reads the current tank back from
		// PersistentGameData.
		PersistentGameData.Instance.SetCurrentTank(nextPlayerTank);

		RefreshTankInfo();
	}

	private void RefreshTankInfo()
	{
		ChallengeTankView.Instance.RefreshLocalTank();

		PlayerTank currentPlayerTank = PersistentGameData.Instance.CurrentTank;

		m_currentTankLabel.TextID = currentPlayerTank.MetaData.TankName;
		m_currentTankTPI.text = TankManager.Instance.GetTankTPI(currentPlayerTank).ToString();
		// The class name is lowercased into the sprite name; a class whose ToString is Light gives
		// "tank classes_light".
		m_currentTankClass.spriteName = "tank classes_" + currentPlayerTank.Class.ToString().ToLower();
		for (int i = 0; i < m_tierRoots.Length; ++i)
		{
			// Only the root at the zero-based tier index is active. Tier 2 lights the third root,
			// and the label below shows "C3".
			m_tierRoots[i].SetActive(currentPlayerTank.Tier == i);
		}
		m_currentTankTier.text = string.Format("C{0}", currentPlayerTank.Tier + 1);

		Utilities.RefreshPanels(gameObject);
	}

	/// <summary>
	/// Order: WaitingForTurn, then WaitingForOponents, then Finished, then the rest, with
	/// higher IDs first inside each group. Two different states that are not in the list fall
	/// through to the ID comparison.
	/// </summary>
	private int SortChallenges(DtoModels.ChallengeDTO left, DtoModels.ChallengeDTO right)
	{
		if (left.CurrentState != right.CurrentState)
		{
			if (left.CurrentState == DtoModels.ChallengeDTO.ParticipantState.WaitingForTurn)
			{
				return -1;
			}
			else if (right.CurrentState == DtoModels.ChallengeDTO.ParticipantState.WaitingForTurn)
			{
				return 1;
			}
			else if (left.CurrentState == DtoModels.ChallengeDTO.ParticipantState.WaitingForOponents)
			{
				return -1;
			}
			else if (right.CurrentState == DtoModels.ChallengeDTO.ParticipantState.WaitingForOponents)
			{
				return 1;
			}
			else if (left.CurrentState == DtoModels.ChallengeDTO.ParticipantState.Finished)
			{
				return -1;
			}
			else if (right.CurrentState == DtoModels.ChallengeDTO.ParticipantState.Finished)
			{
				return 1;
			}
		}

		// Equal states, or two different states outside the listed three, order by descending Id.
		// For example, Ids 9 and 5 return -1, so 9 comes first.
		if (left.Id > right.Id)
		{
			return -1;
		}
		else if (right.Id > left.Id)
		{
			return 1;
		}

		return 0;
	}

	#endregion

}
