/*
 * Runs a paged campaign map screen. EnableScreen clamps the saved campaign and unlocked tier to
 * the highest available tier, hooks up events and calls SetupScreen, which builds one page per
 * tier and opens the saved one. Page changes and button selections go through the SelectedButton
 * setter, which keeps the engage button and mission info panel in step. TryEnterMission checks the
 * selected mission's availability and supplies, then shows a popup or starts the
 * StartSelectedMission coroutine. The static EnteringBattle flag blocks further selection and
 * entry from then on. ExitScreen destroys the pages.
 */
using MobileGameServices.DtoModels;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CampaignMap : MonoBehaviour, IFrontendScreen, IJourneyDropCrumb
{
	/// <summary>
	/// Per-tier presentation data, indexed by tier in SetupScreen and RefreshInfoPanels, so the
	/// array needs at least MaxTier + 1 entries; OnDestroy unloads its textures.
	/// </summary>
	[System.Serializable]
	public class CampaignDisplayInfo
	{
		public Texture2D CampaignFlag;
		public Texture2D MapTexture;
		public string CampaignTitleID;
		public string CampaignLocationID;
		public string CampaignRequirementID;
		public string CampaignUnlockID;
		public string CampaignRequirementImage;
        public int iPhone5MapTextureWidth = 1138;
	}

	/// <summary>
	/// Set in EnableScreen to the unlocked tier clamped to MaxTier; used to preselect daily mission
	/// tanks and to decide tune-up access for non-WTF journeys.
	/// </summary>
	[SerializeField] private int m_currentTier;
	[SerializeField] private GameObject m_tuneUpButton;
	[SerializeField] private UILabel m_tuneUpInventoryLabel;
	[SerializeField] private EngageButton m_engageButton;
	[SerializeField] private CampaignMapPage m_mapPagePrefab;
	[SerializeField] private Transform m_mapPageParent;
	[SerializeField] private UIGrid m_mapPageGrid;
	[SerializeField] private UISpringPanel m_pagePanel;
	[SerializeField] private GameObject m_pageMarkerParent;
	[SerializeField] private UIDraggablePanel m_pageDragPanel;
	[SerializeField] private MissionInfoPanel m_missionInfoPanel;
	[SerializeField] private CampaignLockedWidget m_lockedWidget;
	[SerializeField] private CampaignTitleWidget m_titleWidget;
	[SerializeField] private TabController m_difficultyTabController;
	[SerializeField] private Animation m_requirementsAnim;
	[SerializeField] private Animation m_greyOutAnim;
	[SerializeField] private CampaignDisplayInfo[] m_campaignDisplayInfos;
    [SerializeField] private int m_iPhone5PageWidth = 1138;
	[SerializeField] private JourneyBreadcrumb m_screenCrumb;
	[SerializeField] private JourneyBreadcrumb m_suppliesEmptyShownCrumb;
	[SerializeField] private bool m_debugIgnoreTiers;
	[SerializeField] private Journey[] m_journeysThatUseMiniTutorials;
    [SerializeField] private int m_miniTutorialID = 2;
	[SerializeField] private Transform m_scanlineRoot;

	public static string missionDifficulty = "Easy";

	/// <summary>
	/// Saved campaign page clamped to MaxTier; read only as the opening page in SetupScreen.
	/// </summary>
	private int m_selectedTier;
	/// <summary>
	/// Zero-based page index; the spring panel's pages are one-based, hence the -1 in OnPageChanged
	/// and +1 in SetupScreen.
	/// </summary>
	private int m_currentPage;
	/// <summary>
	/// Set when a mission starts while tune-ups remain, so the next Update shows one fewer than the
	/// stored total.
	/// </summary>
	private bool m_tuneUpSpent;
	private List<CampaignMapPage> m_pages;
	private CampaignMapButton m_selectedButton;
	private Camera m_mainCamera;

	JourneyBreadcrumb IJourneyDropCrumb.Breadcrumb
	{
		get { return m_screenCrumb; }
	}

	/// <summary>
	/// Polled by Update: raising it anywhere makes the inventory label refresh and animate once on
	/// the next frame.
	/// </summary>
	public static bool TuneUpTotalChanged
	{
		get;
		set;
	}

	public static bool DebugUnlockAll
	{
		get;
		set;
	}

	public List<LadderData> Ladders
	{
		get { return PersistentGameObject.Instance.LadderManager.Ladders; }
	}

	public int MaxTier
	{
		get { return PersistentGameObject.Instance.LadderManager.MaxAvailableTier; }
	}

	public int CurrentTier
	{
		get
		{
			return m_currentTier;
		}

		set
		{
			m_currentTier = value;
		}
	}
	
	/// <summary>
	/// True from the start of StartSelectedMission until EnableScreen or ExitScreen clears it;
	/// EnterTuneUp, SelectMission and TryEnterMission do nothing while it is set.
	/// </summary>
	public static bool EnteringBattle
	{
		get;
		set;
	}

	/// <summary>
	/// The old button is deselected before the new one is stored. The info panel is rebuilt only
	/// when the button really changes, so assigning the same button just reselects it. Assigning
	/// null leaves the panel as it was and disables engage.
	/// </summary>
	private CampaignMapButton SelectedButton
	{
		get
		{
			return m_selectedButton;
		}

		set
		{
			if (m_selectedButton != null)
			{
				m_selectedButton.Select(false);
			}
			bool buttonChanged = m_selectedButton != value;
			m_selectedButton = value;
			if (m_selectedButton != null)
			{
				m_selectedButton.Select(true);
				if (buttonChanged)
				{
					m_missionInfoPanel.UpdateInfo(m_selectedButton.Ladder, m_selectedButton.MissionNumber);
				}
			}
			RefreshEngageButton();
			Utilities.RefreshPanels(gameObject);
		}
	}

	/// <summary>
	/// Both saved tiers are clamped because they may exceed the ladders now available; a saved
	/// campaign 5 with MaxTier 3 opens page 3. The difficulty handler added here is removed in
	/// ExitScreen and the delivery handler in DisableScreen, so each EnableScreen needs both of
	/// those calls or the handlers get added twice.
	/// </summary>
	public void EnableScreen(IScreenSetupParams setupParams)
	{
		if (AnalyticsManager.Instance != null)
		{
			AnalyticsManager.Instance.LogEvent(new UM_EntersWarRoom());
		}
		gameObject.SetActive(true);
		EnteringBattle = false;
		AudioManager.SetSoundVolume("AMB/Ambiance", 0);

		m_selectedTier = PersistentGameData.Instance.SelectedCampaign;
		if (m_selectedTier > MaxTier)
		{
			m_selectedTier = MaxTier;
		}

		int currentUnlockedTier = PersistentGameData.Instance.CurrentUnlockedTier;
		if (currentUnlockedTier > MaxTier)
		{
			currentUnlockedTier = MaxTier;
		}

		if (PersistentGameData.Instance.MusicEnabled)
		{
			AudioManager.PlayMenuMusic();
			// The music parameter is one-based: unlocked tier 0 sends 1.
			AudioManager.UpdateSound("FE_Music", "Tier", currentUnlockedTier + 1);
		}

		m_pagePanel.onPageChanged = OnPageChanged;

		CurrentTier = currentUnlockedTier;

		if (ToolBar.Instance != null)
		{
			ToolBar.Instance.ToolbarTankDisplayState = ToolBar.ToolbarTankState.CampaignMap;
		}

		m_difficultyTabController.OnTabToggled += OnDifficultyChanged;

		var ladders = Ladders;
		// Every daily assignment ladder in the current tier gets a tank preselected by ladder ID.
		for (int i = 0; i < ladders.Count; ++i)
		{
			if (ladders[i].Tier == CurrentTier)
			{
				if (ladders[i].LadderType == LadderData.LadderMissionType.DailyAssignment)
				{
					MissionSettings.Instance.SelectTankForDailyMission(ladders[i].LadderID);
				}
			}
		}
		
		if (WTFJourneyManager.Instance != null)
		{
			// Pages can only be dragged when the active journey is the end journey.
			m_pageDragPanel.enabled = (WTFJourneyManager.Instance.ActiveJourney == WTFJourneyManager.Instance.EndJourney);
		}

		PersistentGameObject.Instance.DeliveryListener.OnUpgradeItemDelivered += OnUpgradeDelivered;

		Utilities.Reset(m_requirementsAnim);

		SetupScreen();
	}

	/// <summary>
	/// The main camera is remembered before being disabled so ExitScreen can turn it back on.
	/// </summary>
	public void EnterScreen()
	{
		if (Camera.main != null)
		{
			m_mainCamera = Camera.main;
			Camera.main.enabled = false;
		}
	}

	/// <summary>
	/// SelectedButton is cleared while the pages still exist, so the old button is deselected
	/// before they go. Each page is detached first because Destroy only takes effect at the end of
	/// the frame, and the grid parent should not keep them until then.
	/// </summary>
	public void ExitScreen()
	{
		if (m_mainCamera != null)
		{
			m_mainCamera.enabled = true;
		}

		m_difficultyTabController.OnTabToggled -= OnDifficultyChanged;

		SelectedButton = null;

		if (m_pages != null)
		{
			for (int i = 0; i < m_pages.Count; ++i)
			{
				m_pages[i].transform.parent = null;
				Destroy(m_pages[i].gameObject);
			}
			m_pages = null;
		}

		if (ToolBar.Instance != null)
		{
			ToolBar.Instance.ToolbarTankDisplayState = ToolBar.ToolbarTankState.Equipped;
		}

		EnteringBattle = false;
		ToolBar.Instance.BackButtonEnabled = true;
	}

	public void DisableScreen()
	{
		PersistentGameObject.Instance.DeliveryListener.OnUpgradeItemDelivered -= OnUpgradeDelivered;
		gameObject.SetActive(false);
	}


	public void PlayEnterAnimation()
	{
	}

	public void PlayExitAnimation()
	{
	}

	/// <summary>
	/// With m_tuneUpSpent set, the label shows the stored total minus one: 3 stored after a mission
	/// start shows 2. Both flags reset even when there is no label.
	/// </summary>
	public void Update()
	{
		if (TuneUpTotalChanged)
		{
			if (m_tuneUpInventoryLabel != null)
			{
				int totalTuneUps = PersistentGameData.Instance.TotalTuneUps();
				if (m_tuneUpSpent)
				{
					totalTuneUps--;
				}
				m_tuneUpInventoryLabel.text = totalTuneUps.ToString();
				Animation anim = m_tuneUpInventoryLabel.GetComponent<Animation>();
				if (anim != null)
				{
					anim.Play();
				}
			}
			TuneUpTotalChanged = false;
			m_tuneUpSpent = false;
		}
	}

	/// <summary>
	/// Releases the flag and map texture of every display info.
	/// </summary>
	private void OnDestroy()
	{
		foreach (CampaignDisplayInfo campaignDisplayInfo in m_campaignDisplayInfos)
		{
			Resources.UnloadAsset(campaignDisplayInfo.CampaignFlag);
			Resources.UnloadAsset(campaignDisplayInfo.MapTexture);
		}
	}

	/// <summary>
	/// The page width is the screen aspect scaled to the UI root's manual height: 1920x1080 with
	/// manualHeight 640 gives 1920*640/1080 ≈ 1137.8. That one width sets the clip range, the
	/// spring step and the grid cell, so each step moves exactly one page.
	/// </summary>
	private void SetupScreen()
	{
		SelectedButton = null;
		if (WTFJourneyManager.Instance != null)
		{
			// Clears any ladder left from an earlier selection; TryEnterMission sets it again.
			WTFJourneyManager.Instance.LadderId = string.Empty;
		}

		UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
		float pageWidth = (float)(Screen.width * root.manualHeight) / Screen.height;
		Vector4 clipRange = m_pageDragPanel.panel.clipRange;
		clipRange.z = pageWidth;
		m_pageDragPanel.panel.clipRange = clipRange;
        m_pageDragPanel.GetComponent<UISpringPanel>().SpringPositionSize = pageWidth;
		m_mapPageGrid.cellWidth = pageWidth;

		m_pages = new List<CampaignMapPage>();
		// Tiers are zero-based, so tiers 0..MaxTier need MaxTier + 1 pages and markers.
		m_pagePanel.SetTotalPages(MaxTier + 1, m_pageMarkerParent);
		for (int i = 0; i <= MaxTier; ++i)
		{
			CampaignMapPage page = (Instantiate(m_mapPagePrefab) as CampaignMapPage);
			page.SetupPage(i, m_pageDragPanel, m_campaignDisplayInfos[i], m_missionInfoPanel);
			// Setting a Unity parent keeps the world transform, so the prefab's local position and
			// scale are saved before reparenting and restored after.
			Transform t = page.transform;
			Vector3 localPos = t.localPosition;
			Vector3 localScale = t.localScale;
			t.parent = m_mapPageParent;
			t.localPosition = localPos;
			t.localScale = localScale;
			page.OnSelectedButtonChanged += SelectMission;
			page.OnDoubleClickButton += OnDoubleClickMission;
			m_pages.Add(page);
		}
		m_mapPageGrid.repositionNow = true;

		m_currentPage = m_selectedTier;
		// JumpToPage takes the one-based page number.
		m_pagePanel.JumpToPage(m_currentPage + 1);
		// Uses the page's own selection, and no grey-out fade because there is no earlier page to
		// fade from.
		SelectedButton = m_pages[m_currentPage].SelectedButton;
		RefreshInfoPanels(false);

		if (m_tuneUpButton != null)
		{
			// The tune-up button is shown or hidden from TuneUpAccessible, and its label starts at
			// the stored total.
			bool tuneUpEnabled = TuneUpAccessible();
			CampaignMapButton campaignMapButton = m_tuneUpButton.GetComponent<CampaignMapButton>();
			if (campaignMapButton != null)
			{
				if (tuneUpEnabled)
				{
					campaignMapButton.Show();
				}
				else
				{
					campaignMapButton.Hide();
				}
			}

			if (m_tuneUpInventoryLabel)
			{
				m_tuneUpInventoryLabel.text = PersistentGameData.Instance.TotalTuneUps().ToString();
			}
		}
	}


	/// <summary>
	/// Returns true unless the active journey is a WTFJourney with a non-empty LimitMissionsTo, in
	/// which case only listed mission types pass; a null or empty list allows all.
	/// </summary>
	public bool AllowMissionDuringJourney(LadderData.LadderMissionType missionType)
	{
		bool enableMission = true;

		if (WTFJourneyManager.Instance != null && WTFJourneyManager.Instance.ActiveJourney != null)
		{
			WTFJourney currentJourney = WTFJourneyManager.Instance.ActiveJourney as WTFJourney;
			if (currentJourney != null)
			{
				if (currentJourney.LimitMissionsTo != null && currentJourney.LimitMissionsTo.Count > 0)
				{
					foreach (LadderData.LadderMissionType type in currentJourney.LimitMissionsTo)
					{
						if (missionType == type)
						{
							return true;
						}
					}
					return false;
				}
			}
		}
		return enableMission;
	}

	/// <summary>
	/// Works out each requirement and writes a single Availability on the mission, then returns
	/// whether it is Available. Later checks overwrite earlier ones, so the status shown follows
	/// this order of precedence: WrongTier (unless m_debugIgnoreTiers), WrongNationality,
	/// DailyDone, WrongTank, WrongUpgrades. A mission failing both the tank and tier checks is
	/// marked WrongTier.
	/// </summary>
	public bool CanSelectLadder(LadderData data, int missionNumber, BattleSettings battleSettings)
	{
		bool canSelectLadder = false;
		bool upgradeItemSelected = true, tierSelected = true, dailyUnavailable = true, nationalityselected = true;
		// The tank check passes when the valid list is null or empty, when there is no current
		// tank, or when the current tank matches any entry.
		canSelectLadder |= (null == battleSettings.m_validTanks);

		if (battleSettings.m_validTanks != null)
		{
			canSelectLadder |= (0 == battleSettings.m_validTanks.Length);
			for (int i = 0; i < battleSettings.m_validTanks.Length; ++i)
			{
				canSelectLadder |= (null != PersistentGameData.Instance.CurrentTank) ? (PersistentGameData.Instance.CurrentTank == battleSettings.m_validTanks[i]) : true;
			}
		}

		// Without a current tank the upgrade requirement counts as met.
		if ((null != PersistentGameData.Instance) && (null != PersistentGameData.Instance.CurrentTank))
		{
			int upgradeLvl = PersistentGameData.Instance.GetUpgradeLevelForTank(PersistentGameData.Instance.CurrentTankID, data.Missions[missionNumber].UpgradeItemRequired);
			upgradeItemSelected = (upgradeLvl >= data.Missions[missionNumber].UpgradeLevelRequired);
		}

		if (data.LadderType == LadderData.LadderMissionType.DailyAssignment && PersistentGameData.Instance != null)
		{
			dailyUnavailable &= PersistentGameData.Instance.IsDailyChallengeFree(data.LadderID);
		}
		if (data.LadderType == LadderData.LadderMissionType.NationChallenge && PersistentGameData.Instance != null)
		{
			nationalityselected = (data.Missions[missionNumber].NationalityRequired == PersistentGameData.Instance.CurrentTank.MetaData.Nationality);
		}

		// Ladder missions need a ladder tier at or above the tank's tier, Grindable at or below,
		// daily any, and other types an exact match. A tier 2 tank may play Ladder tiers 2 and up
		// and Grindable tiers up to 2.
		switch (data.LadderType)
		{
		case LadderData.LadderMissionType.Ladder:
			tierSelected &= data.Tier >= PersistentGameData.Instance.CurrentTank.Tier;
			break;
		case LadderData.LadderMissionType.Grindable:
			tierSelected &= data.Tier <= PersistentGameData.Instance.CurrentTank.Tier;
			break;
		case LadderData.LadderMissionType.DailyAssignment:
			tierSelected = true;
			break;
		default:
			tierSelected &= data.Tier == PersistentGameData.Instance.CurrentTank.Tier;
			break;
		}
		// Resetting to Available first keeps a status from an earlier call from surviving when
		// every check now passes.
		data.Missions[missionNumber].Available = LadderMissionData.Availability.Available;

		if (!upgradeItemSelected)
		{
			data.Missions[missionNumber].Available = LadderMissionData.Availability.WrongUpgrades;
		}
		if (!canSelectLadder)
		{
			data.Missions[missionNumber].Available = LadderMissionData.Availability.WrongTank;
		}
		if (!dailyUnavailable)
		{
			data.Missions[missionNumber].Available = LadderMissionData.Availability.DailyDone;
		}
		if (!nationalityselected)
		{
			data.Missions[missionNumber].Available = LadderMissionData.Availability.WrongNationality;
		}
		if (!tierSelected && !m_debugIgnoreTiers)
		{
			data.Missions[missionNumber].Available = LadderMissionData.Availability.WrongTier;
		}

		return (data.Missions[missionNumber].Available == LadderMissionData.Availability.Available);
	}

	/// <summary>
	/// With no journey manager or no active journey the tune-up is accessible. A WTFJourney decides
	/// through ShowTuneUpEngineer, and any other journey allows it only above tier 0.
	/// </summary>
	public bool TuneUpAccessible()
	{
		if (JourneyManager.Instance != null && JourneyManager.Instance.ActiveJourney != null)
		{
			WTFJourney currentJourney = JourneyManager.Instance.ActiveJourney as WTFJourney;
			if (currentJourney != null)
			{
				return currentJourney.ShowTuneUpEngineer;
			}
			else
			{
				return CurrentTier > 0;
			}
		}
		return true;
	}

	public void EnterTuneUp(GameObject src)
	{
		if (EnteringBattle)
		{
			return;
		}

		PopupManager.Instance.CreatePopUpMessage("TuneUpPopup");
	}

	/// <summary>
	/// Stopping and rewinding the requirements animation clears a warning left by an earlier failed
	/// engage.
	/// </summary>
	public void SelectMission(CampaignMapButton selectedButton)
	{
		if (EnteringBattle)
		{
			return;
		}

		selectedButton.AudioDisabled = true;
		SelectedButton = selectedButton;
		m_requirementsAnim.Stop();
		Utilities.Reset(m_requirementsAnim);
		RefreshEngageButton();
	}

	public void OnDoubleClickMission()
	{
		TryEnterMission();
	}

	/// <summary>
	/// Only difficulty tabs change the current page's difficulty; other tab types are ignored.
	/// </summary>
	public void OnDifficultyChanged(TabButton src)
	{
		DifficultyTabButton tabButton = src as DifficultyTabButton;
		if (tabButton != null)
		{
			int difficulty = tabButton.Difficulty;
			m_pages[m_currentPage].CurrentDifficulty = difficulty;
		}
	}
	
	/// <summary>
	/// The grey-out fades only when the move crosses the unlocked boundary. With unlocked tier 1,
	/// moving from page 1 to 2 fades but 0 to 1 does not. The difficulty tab then follows the new
	/// page's own stored difficulty.
	/// </summary>
	private void OnPageChanged()
	{
		int newPage = m_pagePanel.CurrentPage - 1;
		bool shouldFade = (m_currentPage <= PersistentGameData.Instance.CurrentUnlockedTier && newPage > PersistentGameData.Instance.CurrentUnlockedTier) ||
						  (m_currentPage > PersistentGameData.Instance.CurrentUnlockedTier && newPage <= PersistentGameData.Instance.CurrentUnlockedTier);
		m_currentPage = newPage;
		m_difficultyTabController.ChangeTab(m_pages[m_currentPage].CurrentDifficulty);
		RefreshInfoPanels(shouldFade);
		// The selection and requirements animation are only reset when the new page's button
		// differs from the current one.
		if (SelectedButton != m_pages[m_currentPage].SelectedButton)
		{
			SelectedButton = m_pages[m_currentPage].SelectedButton;
			m_requirementsAnim.Stop();
			Utilities.Reset(m_requirementsAnim);
		}
		Utilities.RefreshPanels(gameObject);
	}

	/// <summary>
	/// The locked state comes from the page's Tier, not its index. A locked page shows the title
	/// and locked widgets filled from that tier's display info; an unlocked page shows the mission
	/// panel.
	/// </summary>
	private void RefreshInfoPanels(bool shouldFade)
	{
		int currentPage = m_pages[m_currentPage].Tier;
		bool currentPageUnlocked = currentPage <= PersistentGameData.Instance.CurrentUnlockedTier;
		m_titleWidget.gameObject.SetActive(!currentPageUnlocked);
		m_lockedWidget.gameObject.SetActive(!currentPageUnlocked);
		m_missionInfoPanel.gameObject.SetActive(currentPageUnlocked);

		if (shouldFade)
		{
			foreach (AnimationState state in m_greyOutAnim)
			{
				// Speed -1 plays the grey-out in reverse to reveal an unlocked page. If it is
				// idle, its time is set to the end or the start so it runs its full length; if it
				// is mid-play, it turns around from where it is.
				state.speed = currentPageUnlocked ? -1f : 1f;
				if (!m_greyOutAnim.isPlaying)
				{
					state.time = currentPageUnlocked ? state.length : 0f;
				}
			}
			m_greyOutAnim.Play();
		}

		if (!currentPageUnlocked)
		{
			CampaignDisplayInfo displayInfo = m_campaignDisplayInfos[currentPage];
			// The title shows a one-based tier number.
			m_titleWidget.CampaignTier = currentPage + 1;
			m_titleWidget.CampaignLocation = displayInfo.CampaignLocationID;

			m_lockedWidget.DefeatLabel = displayInfo.CampaignRequirementID;
			m_lockedWidget.UnlockLabel = displayInfo.CampaignUnlockID;
			m_lockedWidget.LockedRequirementImage = displayInfo.CampaignRequirementImage;
		}
	}

	/// <summary>
	/// The back button goes off on press; Engage turns it back on with the deal bar and page
	/// dragging, and StartSelectedMission turns them off again if the mission really starts.
	/// </summary>
	public void EngagePress(GameObject src)
	{
		ToolBar.Instance.BackButtonEnabled = false;
	}

	public void Engage(GameObject src)
	{
		RalletecMobileAnalyticsManager.ISChallengeMode = false;
		ToolBar.Instance.BackButtonEnabled = true;
		ToolBar.Instance.DealBarEnabled = true;
		m_pageDragPanel.enabled = true;
		TryEnterMission();
	}

	/// <summary>
	/// Starts the mission only when no journey dialog is open, and returns 0 in every case.
	/// </summary>
	public int StartMissionFromJourney(JourneyItem item)
	{
		if ((JourneyManager.Instance == null) || (!JourneyManager.Instance.IsDialogOpen))
		{
			StartCoroutine(StartSelectedMission());
		}
		return 0;
	}

	/// <summary>
	/// Needs a selected button. A mission that can't be selected only plays the requirements
	/// animation. Of the availability states, only Available, DailyDone, WrongTank and
	/// WrongUpgrades lead to an action here.
	/// </summary>
	private void TryEnterMission()
	{
		if (EnteringBattle)
		{
			return;
		}

		CampaignMapButton selectedButton = SelectedButton.GetComponent<CampaignMapButton>();
		BattleSettings battleSettings = selectedButton.BattleSettings;

		if (selectedButton.CanSelectMission == false)
		{
			m_requirementsAnim.Play();
			return;	
		}

		// During any listed journey the battle uses the mini tutorial and is flagged as a normal
		// battle.
		foreach (Journey journey in m_journeysThatUseMiniTutorials)
		{
			if (WTFJourneyManager.Instance.ActiveJourney == journey)
			{
				battleSettings.m_tutorial = m_miniTutorialID;
				battleSettings.m_tutorialIsNormalBattle = true;
				break;
			}
		}
		if (JourneyManager.Instance != null)
		{
			if (JourneyManager.Instance is WTFJourneyManager)
			{
				WTFJourneyManager manager = JourneyManager.Instance as WTFJourneyManager;
				manager.LadderId = selectedButton.LadderID;
			}
		}

		Cheats.Log("Attempting to start mission " + battleSettings.LadderID + " , " + battleSettings.MissionNumber+" , "+(battleSettings.LadderType == LadderData.LadderMissionType.DailyAssignment));

		if (selectedButton != null)
		{
			switch (selectedButton.LadderMissionData.Available)
			{
				case LadderMissionData.Availability.Available:
					// If there are too few supplies, the shortfall is logged and a supplies popup
					// is opened for this mission instead of starting it.
					if (SuppliesSystem.Instance.HasEnoughEnergy(battleSettings.m_numberOfSupplies))
					{
						StartMissionFromJourney(null);
					}
					else
					{
						//log Ran Out of Supplies event here if entering a mission
						if (AnalyticsManager.Instance != null )
						{
							AnalyticsManager.Instance.LogEvent(new GAME_RanOutOfSupplies { PlayerLevel = PersistentGameData.Instance.PlayerLevel, GoldAvaliable = PersistentGameData.Instance.Gold });

						}

						SuppliesPopup popup = PopupManager.Instance.CreatePopUpMessage("Supplies") as SuppliesPopup;
						popup.Mission = SelectedButton.LadderMissionData;
					}
					break;
				case LadderMissionData.Availability.DailyDone:
					PopupManager.Instance.CreatePopUpMessage("DailyChallengeNotAvailiblePopup");
					break;
				case LadderMissionData.Availability.WrongTank:
					InvalidTankPopup.BattleSettings = selectedButton.BattleSettings;
					PopupManager.Instance.CreatePopUpMessage("InvalidTankPopup");
					break;
				case LadderMissionData.Availability.WrongUpgrades:
					InvalidTankUpgradesPopup.MissionData = selectedButton.LadderMissionData;
					PopupManager.Instance.CreatePopUpMessage("InvalidTankUpgradesPopup");
					break;
			}
		}
	}

	/// <summary>
	/// The UI is locked and EnteringBattle set before anything else, so repeated taps are ignored,
	/// and supplies are deducted at once. The coroutine waits frame by frame for the toolbar's
	/// supplies animation, then half a second, before saving the page and mission type and either
	/// playing the pre-mission cutscene or going to PreGameLoad.
	/// </summary>
	private IEnumerator StartSelectedMission()
	{
		ToolBar.Instance.BackButtonEnabled = false;
        ToolBar.Instance.DealBarEnabled = false; 
        m_pageDragPanel.enabled = false;

		EnteringBattle = true;
		m_engageButton.Enabled = false;
		// Removes the supplies-empty breadcrumb for the global journey.
		m_suppliesEmptyShownCrumb.Remove(new List<Journey> { JourneyManager.Instance.GlobalJourney });

		if (PersistentGameObject.Instance != null)
		{
			// Delivery popups are held back while the battle loads.
			PersistentGameObject.Instance.DeliveryListener.CanShowPopups = false;
		}

		CampaignMapButton campaignButton = SelectedButton.GetComponent<CampaignMapButton>();
		BattleSettings settings = campaignButton.BattleSettings;
		if (AnalyticsManager.Instance != null)
		{
			AnalyticsManager.Instance.LogEvent(new UM_Engage { LadderID = settings.LadderID, MissionID = settings.MissionNumber });
			AnalyticsManager.Instance.LogEvent(new GAME_SuppliesUsed { PlayerLevel = PersistentGameData.Instance.PlayerLevel, CurrentSupplies = SuppliesSystem.Instance.CurrentEnergy, UsedFrom = "War Room" });
		}

		SuppliesSystem.Instance.DecrementEnergy(settings.m_numberOfSupplies);
		MissionSettings.Instance.CurrentBattleSettings = settings;
		GameResults.Instance.CashReward = settings.m_cashReward;
		GameResults.Instance.GoldReward = settings.m_goldReward;
		// Non-daily missions spend a tune-up whenever any remain, so the counter is flagged to
		// show one fewer.
		if (PersistentGameData.Instance.TotalTuneUps() > 0 && settings.LadderType != LadderData.LadderMissionType.DailyAssignment)
		{
			TuneUpTotalChanged = true;
			m_tuneUpSpent = true;
		}
		if (settings.LadderType == LadderData.LadderMissionType.DailyAssignment)
		{
			// Daily missions replace the cash reward set above with the modified daily reward and
			// get a random environment.
			GameResults.Instance.CashReward = PersistentGameData.Instance.ModifyDailyReward(GameResults.Instance.CashReward);
			settings.m_environment = MissionSettings.Instance.GetRandomDailyAssignmentEnvironment(settings);
		}

		while (!ToolBar.Instance.HasFinishedAnimatingSupplies)
		{
			yield return false;
		}
		yield return new WaitForSeconds(0.5f);

		// Saving the current page makes the next EnableScreen reopen it.
		PersistentGameData.Instance.SelectedCampaign = m_currentPage;
		PersistentGameData.Instance.SelectedMissionType = m_pages[m_currentPage].SelectedButton.LadderType;

		if (!string.IsNullOrEmpty(campaignButton.LadderMissionData.PrePopupID))
		{
			PersistentGameObject.Instance.CutsceneManager.PlayCutscene(campaignButton.LadderMissionData.PrePopupID);
		}
		else
		{
			Debug.Log("11111111111111111111111111111111111111111111111111111111111111111");
			FrontendManager.Instance.Goto("PreGameLoad");
		}

		yield return true;
	}

	/// <summary>
	/// Engage is enabled exactly when a button is selected.
	/// </summary>
	private void RefreshEngageButton()
	{
		if (m_selectedButton != null)
		{
			m_engageButton.Enabled = true;
		}
		else
		{
			m_engageButton.Enabled = false;
		}
	}

	/// <summary>
	/// A delivered upgrade can change mission availability, so every page is refreshed before the
	/// panels and engage button.
	/// </summary>
	private void OnUpgradeDelivered()
	{
		for (int i = 0; i < m_pages.Count; ++i)
		{
			m_pages[i].RefreshPage();
		}
		RefreshInfoPanels(false);
		// The mission info is only rebuilt when the current page has a selected button.
		if (SelectedButton != null)
		{
			m_missionInfoPanel.UpdateInfo(SelectedButton.Ladder, SelectedButton.MissionNumber);
		}
		RefreshEngageButton();
	}

    /// <summary>
    /// This method and the ones below are journey callbacks that ignore their item and read or
    /// reset persistent loss and tune-up counts.
    /// </summary>
    public int GetFreeTuneUpCount(JourneyItem item)
    {
        return PersistentGameData.Instance.FreeTuneUps.Count;
    }

    public int GetCampaignLadderLosses(JourneyItem item)
    {
        return PersistentGameData.Instance.GetLossCount(LadderData.LadderMissionType.Campaign);
    }

    public int GetBorderDefenceLosses(JourneyItem item)
    {
        return PersistentGameData.Instance.GetLossCount(LadderData.LadderMissionType.Ladder);
    }

    public int GetNumLossesInSession(JourneyItem item)
    {
        return PersistentGameData.Instance.NumLossesWithTankInSession;
    }

    /// <summary>
    /// Clears the session loss count and returns 0.
    /// </summary>
    public int ResetNumLossesInSession(JourneyItem item)
    {
        PersistentGameData.Instance.NumLossesWithTankInSession = 0;
        return 0;
    }
}
