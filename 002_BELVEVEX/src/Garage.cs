/*
 * Runs the garage screen. Enabling it sets audio and camera, subscribes to challenge updates, logs
 * into the game service to fetch challenges, may jump to an end journey, and may ask for a review
 * after a campaign win. Each frame, unless the current tank awaits delivery or the journey manager
 * turns the vanity camera off, idle time and short taps are tracked, and either one opens
 * ScreenCapture. Buttons open other screens, and the challenge button goes through a connect popup
 * and login before ChallengeMode. Public int methods serve journey items, reading or setting
 * persistent data and returning 1 or 0, or a raw number.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using Elvevik.MGS.MGSClient;

public class Garage : MonoBehaviour, IFrontendScreen, IJourneyDropCrumb
{
    [SerializeField] private WTFJourney m_endJourney = null;
    [SerializeField] private WTFJourney m_challengeJourney = null;

    /// <summary>
    /// This is how many seconds CheckForIdle must accumulate with no input and no camera movement
    /// before it opens ScreenCapture.
    /// </summary>
    [SerializeField] private float m_idleTimeInSeconds = 15.0f;
    /// <summary>
    /// A press counts as a vanity tap only if it lasts more than zero and at most this many
    /// seconds, and it also has to stay within m_touchToVanityRadius.
    /// </summary>
    [SerializeField] private float m_touchToVanitySeconds = 0.1f;
    /// <summary>
    /// This value is in inches: CheckForVanityTap multiplies it by the screen dpi to get pixels, so
    /// 1.0 at the 96 dpi fallback allows less than 96 pixels of movement.
    /// </summary>
    [SerializeField] private float m_touchToVanityRadius = 1.0f;

    [SerializeField] private JourneyBreadcrumb m_screenCrumb = null;

    [SerializeField] private string m_reviewTitle = "Id_notifications_review_title";
    [SerializeField] private string m_reviewMessage = "Id_notifications_review_body";
    [SerializeField] private float m_hoursBetweenAsks = 24.0f;
    [SerializeField] private string m_reviewITunesAppID = "YOUR_ITUNES_APP_ID";

    [SerializeField] private GameObject m_challengeNotificationIconRoot = null;
    
    /// <summary>
    /// Update writes this into the look-at provider's DesiredOffset every frame, so that script
    /// cannot keep a different vertical offset.
    /// </summary>
    private float m_verticalOffset = 0.3f;
    /// <summary>
    /// This is an instance flag that HandlePlacements clears, so only its first call can choose a
    /// post-game placement.
    /// </summary>
    private bool m_firstTime = true;
	/// <summary>
	/// This is reset by EnableScreen and by any touch, mouse press or camera movement.
	/// </summary>
	private float m_currentIdleWaitTime;
	private float m_currentTouchTime;
	/// <summary>
	/// This limits the MyTanks redirect in CheckTankIsValid to once per EnableScreen.
	/// </summary>
	private bool m_forcedToMyTanks = false;
	private Vector3 m_touchStartPosition;
	private Vector3 m_touchEndPosition;
	private CameraController m_cameraController;
	/// <summary>
	/// This stays null when the camera's current frame provider is not a CameraLookAtScript, and in
	/// that case Update skips the offset.
	/// </summary>
	private CameraLookAtScript m_originalProvider;
	/// <summary>
	/// This holds the connecting popup while a login started by ConnectToMGS is pending.
	/// OnMGSLoggedIn, OnLeaderboardIDRefreshed and OnConnectCanceled set it back to null.
	/// </summary>
	private SimplePopup m_connectingPopup;

    JourneyBreadcrumb IJourneyDropCrumb.Breadcrumb
    {
        get { return m_screenCrumb; }
    }

    /// <summary>
    /// The idle and tap checks run only while the current tank is not awaiting delivery.
    /// </summary>
    private void Update()
	{
		if(CheckTankIsValid()){
            if (JourneyManager.Instance == null || ! JourneyManager.Instance.DisableVanityCamera) {
			    CheckForIdle();
			    CheckForVanityTap();
            }
		}
		if(m_originalProvider != null){
			m_originalProvider.DesiredOffset = new Vector3 (0, m_verticalOffset, 0f);
		}
	}

    #region IFrontendScreen Members

    public void EnableScreen(IScreenSetupParams setupParams)
    {

        if ( AnalyticsManager.Instance != null ) {
            AnalyticsManager.Instance.LogEvent(new UM_EntersHanger());
        }

        AudioManager.StopMenuMusic();
        AudioManager.SetSoundVolume("AMB/Ambiance", 0.5f);


        this.gameObject.SetActive(true);
        // Resetting here means the idle countdown starts fresh on each visit to the garage.
        m_currentIdleWaitTime = 0.0f;
        
        if (CameraSwitch.Instance != null)
        {
            CameraSwitch.Instance.SwitchCamera(CameraSwitch.CameraScene.Garage);
        }

        // OnChallengesReceived refreshes the notification icon whenever challenge results arrive.
        ChallengeRefresher.Instance.OnChallengesReceived += OnChallengesReceived;

        // When offline, no challenge fetch is attempted. When logged out, a login without a prompt
        // is started and RetrieveChallenges runs from the login event. When already logged in, it
        // is called directly as if the login had succeeded.
        if (Application.internetReachability != NetworkReachability.NotReachable) {
            if (!MGS.Instance.IsLoggedIn) {
                LoginToMGS.Instance.OnMGSLoggedIn += RetrieveChallenges;
                LoginToMGS.Instance.ShouldPrompt = false;
                LoginToMGS.Instance.RequestLogin();
            }
            else {
                RetrieveChallenges(true, 0);
            }
        }
        
        if ( GameCenter.Instance != null ) GameCenter.Instance.AuthenticateLocalUser( false );

        // A tier above zero sends the journey manager to the end journey on every enable.
        if ( PersistentGameData.Instance.CurrentUnlockedTier > 0 && m_endJourney != null && WTFJourneyManager.Instance != null ) {
           WTFJourneyManager.Instance.JumpToJourney( m_endJourney );
        }

        // Clearing this lets CheckTankIsValid redirect to MyTanks again on this visit.
        m_forcedToMyTanks = false;

		// Update and CheckForIdle use the cached look-at provider, which is read from the main
		// camera's controller on each enable.
		m_cameraController = Camera.main.GetComponent<CameraController>();
		if(m_cameraController != null){
			m_originalProvider = m_cameraController.CurrentFrameProvider as CameraLookAtScript;
		}

        if (MissionSettings.Instance.CurrentBattleSettings != null)
        {
            Debug.Log(string.Format("Last battle results. Won? {0} -- LadderType: {1}", GameResults.Instance.CurrentGameResult.ToString(), MissionSettings.Instance.CurrentBattleSettings.LadderType.ToString()));
        }
        

        // The review request fires only after a won battle whose ladder type is Campaign.
        if(GameResults.Instance.CurrentGameResult == GameResults.GameResult.Win && MissionSettings.Instance.CurrentBattleSettings != null && MissionSettings.Instance.CurrentBattleSettings.LadderType == LadderData.LadderMissionType.Campaign)
        {
            Debug.Log("Request for review should happen now.");
            EtceteraAndroid.askForReview(0, 1, 12, Localiser.Instance.GetString(m_reviewTitle), Localiser.Instance.GetString(m_reviewMessage));
        }

        m_challengeNotificationIconRoot.SetActive( ShouldDisplayChallengeNotification() );
    }

    /// <summary>
    /// Placements are handled before the deal bar is set to its simple state each time the screen
    /// is entered.
    /// </summary>
    public void EnterScreen()
    {
        HandlePlacements();

        ToolBar.Instance.DealBar.State = BeginnerDealBar.BarState.Simple;
    }

    public void ExitScreen()
    {
    }

    public void DisableScreen()
    {
        this.gameObject.SetActive(false);
    }

    public void PlayEnterAnimation()
    {
    }

    public void PlayExitAnimation()
    {
    }

    #endregion

    #region Touch Vanity Members

	/// <summary>
	/// Returns false while the current tank is awaiting delivery. During that time it forces a
	/// camera update every frame and, if the frontend is Active, goes to MyTanks once. A null
	/// current tank counts as valid.
	/// </summary>
	private bool CheckTankIsValid(){

		Tank tank = PersistentGameData.Instance.CurrentTank;

		if (tank != null && PersistentGameData.Instance.IsWaitingForDelivery(tank.ID))
		{
			CameraController controller = Camera.main.GetComponent<CameraController>();
			if(controller != null){
				controller.ForceUpdate();
			}

			if (FrontendManager.Instance.CurrentState == FrontendManager.Active && !m_forcedToMyTanks)
			{
				m_forcedToMyTanks = true;
				FrontendManager.Instance.Goto("MyTanks", true);
			}

			return false;	
        }

		return true;
	}

    /// <summary>
    /// The timer grows only while the UI is active, the toolbar animation has finished and no
    /// journey dialog is open. The comparison comes before the increment, so with a 15 second limit
    /// at 30 fps the switch happens on the frame after roughly 450 frames have added up to 15
    /// seconds.
    /// </summary>
    private void CheckForIdle()
    {
        if(FrontendManager.Instance.UIActive)
        {
            if (Input.touchCount >= 1 || Input.GetMouseButton(0) || m_originalProvider.IsMoving)
            {
                m_currentIdleWaitTime = 0.0f;
            }
            else
            {
                if (ToolBar.Instance.IsAnimationFinished())
                {
                    if (JourneyManager.Instance == null || ! JourneyManager.Instance.IsDialogOpen) {
                        if (m_currentIdleWaitTime >= m_idleTimeInSeconds)
                        {
                            FrontendManager.Instance.Goto("ScreenCapture", true);
                        }

                        m_currentIdleWaitTime += Time.deltaTime;
                    }
	    	    }
            }
        }
    }

    /// <summary>
    /// The hold time grows on every frame the button is down, including the press frame, and the
    /// end position is the last held position. On release, a tap held 0.05 seconds that moved 20
    /// pixels at 96 dpi passes both tests against the default limits. Any frame that fails the
    /// outer guard resets the hold time, which cancels a tap in progress.
    /// </summary>
    private void CheckForVanityTap()
    {
        if (FrontendManager.Instance.UIActive && !FrontendManager.IsPointOverNGUIElement(Input.mousePosition) && !PopupManager.Instance.Active && (JourneyManager.Instance == null || ! JourneyManager.Instance.IsDialogOpen))
        {
            if (Input.GetMouseButtonDown(0))
            {
                m_touchStartPosition = Input.mousePosition;
            }

            if (Input.GetMouseButton(0))
            {
                m_currentTouchTime += Time.deltaTime;
                m_touchEndPosition = Input.mousePosition;
            }
            else if (Input.GetMouseButtonUp(0))
            {
                float dpi = (Screen.dpi > 0.0f) ? Screen.dpi : 96f; //Fall back in case of unknown device
                float radius = m_touchToVanityRadius * dpi;
                float moveDistance = (m_touchEndPosition - m_touchStartPosition).magnitude;

                if (m_currentTouchTime > 0.0f && m_currentTouchTime <= m_touchToVanitySeconds && moveDistance < radius)
                {
                    FrontendManager.Instance.Goto("ScreenCapture", true);
                }

                // The hold time resets after every release, whether or not the release counted as
                // a tap.
                m_currentTouchTime = 0.0f;
            }
        }
        else
        {
            m_currentTouchTime = 0.0f;
        }
    }

    /// <summary>
    /// The signature matches the login event. The status code is ignored, and nothing is fetched
    /// unless the login succeeded.
    /// </summary>
    private void RetrieveChallenges( bool loginSuccess, Elvevik.MGS.MGSClient.MGSStatusCode statusCode )
    {
        if ( loginSuccess )
        {
            ChallengeRefresher.Instance.GetChallenges();
            PersistentGameObject.Instance.ChallengeSelector.RefreshLeaderboardID( null );
        }
    }

    /// <summary>
    /// The challenge list and the success flag are ignored, and the icon is recomputed from the
    /// persistent notification flag.
    /// </summary>
    private void OnChallengesReceived( System.Collections.Generic.List<MobileGameServices.DtoModels.ChallengeDTO> challenges, bool successful  )
    {
        if (m_challengeNotificationIconRoot != null) {
            m_challengeNotificationIconRoot.SetActive( ShouldDisplayChallengeNotification() );
        }
    }

    /// <summary>
    /// The challenge journey must be completed or live, and there must be pending challenge
    /// notifications.
    /// </summary>
    private bool ShouldDisplayChallengeNotification() {
        return (m_challengeJourney.IsCompleted || JourneyManager.Instance.IsLive( m_challengeJourney )) 
                    && PersistentGameData.Instance.HasChallengeNotifications;
    }

    //Button Clicked Functions
    private void OnNextClicked(GameObject button)
    {
        if (!PopupManager.Instance.Active)
        {
            FrontendManager.Instance.Goto("CampaignMap");
        }
    }

    private void OnCustomClicked(GameObject button)
    {
        if (!PopupManager.Instance.Active)
        {
            FrontendManager.Instance.Goto("Personalise", true);
        }
    }

    private void OnUpgradesClicked(GameObject button)
    {
        if (!PopupManager.Instance.Active)
        {
            FrontendManager.Instance.Goto("Upgrades");
        }
    }

    private void OnArmsDealerClicked(GameObject button)
    {
        if (!PopupManager.Instance.Active)
        {
            FrontendManager.Instance.Goto("ArmsDealer");
        }
    }

    private void OnMyTanksClicked(GameObject button)
    {
        if (!PopupManager.Instance.Active)
        {
            FrontendManager.Instance.Goto("MyTanks", true);
        }
    }

    /// <summary>
    /// This is guarded by Navigating rather than by PopupManager.Active. It takes one of three
    /// paths: an offline error popup, the connect popup for players who have not accepted challenge
    /// mode (its Continue calls ConnectToMGS), or ConnectToMGS directly.
    /// </summary>
    private void OnChallengesClicked( GameObject button )
    {
        if ( ! FrontendManager.Instance.Navigating )
        {
            if (Application.internetReachability == NetworkReachability.NotReachable) {
                SimplePopup popup = PopupManager.Instance.CreatePopUpMessage("Simple") as SimplePopup;
                if (popup != null)
                {
                    popup.Title = "id_error";
                    popup.Body = "id_network_not_available";
                }
            }
            else if ( ! PlayerProfile.Instance.AcceptedChallengeMode )
            {
                FacebookChallengeConnect connectPopup = (FacebookChallengeConnect)PopupManager.Instance.CreatePopUpMessage("FacebookConnect", true);
                connectPopup.OnContinue += ConnectToMGS;
            }
            else
            {
                ConnectToMGS();
            }
        }
    }

    /// <summary>
    /// The handler is attached before RequestLogin so that a result raised during the call still
    /// reaches OnMGSLoggedIn. Closing the connecting popup runs OnConnectCanceled, which detaches
    /// that handler.
    /// </summary>
    private void ConnectToMGS()
    {
        if ( ! MGS.Instance.IsLoggedIn )
        {
            LoginToMGS.Instance.OnMGSLoggedIn += OnMGSLoggedIn;
            LoginToMGS.Instance.ShouldPrompt = true;
            LoginToMGS.Instance.RequestLogin();

            m_connectingPopup = (SimplePopup)PopupManager.Instance.CreatePopUpMessage("ChallengeMessage", true);
            m_connectingPopup.OnClosed += OnConnectCanceled;
            m_connectingPopup.Body = "id_cm_connecting";
        }
        else
        {
            GotoChallengeMode();
        }
    }

    /// <summary>
    /// The connection cash reward is paid only while AcceptedChallengeMode is still false, so this
    /// check has to come before the flag is set below. Otherwise the reward would never be paid.
    /// </summary>
    private void GotoChallengeMode()
    {
        if ( ! PlayerProfile.Instance.AcceptedChallengeMode )
        {
            PersistentGameData.Instance.AddCash( PersistentGameObject.Instance.ChallengeRewards.CashRewardForConnecting, false );
            ToolBar.Instance.UpdateCashAndGoldLabels();
        }

        PlayerProfile.Instance.AcceptedChallengeMode = true;
        PersistentGameData.Instance.HasEnteredChallengeThisSession = true;

        string labelType = "FBConSuccess";
                
        // This builds the label followed by ten empty fields, which gives "FBConSuccess;;;;;;;;;;"
        // with ten semicolons.
        string options = labelType + ";" + 
                        string.Empty + ";" + 
                        string.Empty + ";" + 
                        string.Empty + ";" + 
                        string.Empty + ";" +
                        string.Empty + ";" +
                        string.Empty + ";" +
                        string.Empty + ";" +
                        string.Empty + ";" +
                        string.Empty + ";" +
                        string.Empty
                        ;

        RalletecMobileAnalyticsManager.getInstance().SendEvent("Challenge", options, string.Empty, string.Empty, string.Empty);
        
        FrontendManager.Instance.Goto( "ChallengeMode" );
    }
    
    /// <summary>
    /// The handler removes itself first, so each login request is answered once. Success continues
    /// with a leaderboard ID refresh. Failure closes the connecting popup, and a revision mismatch
    /// also shows an update message.
    /// </summary>
    private void OnMGSLoggedIn( bool successful, Elvevik.MGS.MGSClient.MGSStatusCode statusCode )
    {
        LoginToMGS.Instance.OnMGSLoggedIn -= OnMGSLoggedIn;

        if ( successful )
        {
            PersistentGameObject.Instance.ChallengeSelector.RefreshLeaderboardID(OnLeaderboardIDRefreshed);
        }
        else
        {
            if ( m_connectingPopup != null ) {
                m_connectingPopup.Close();
                m_connectingPopup = null;
            }

            if ( statusCode == Elvevik.MGS.MGSClient.MGSStatusCode.revisionMismatch ) {
                //Usually means that the server has been updated with the match definition, but the app hasn't
                SimplePopup popup = PopupManager.Instance.CreatePopUpMessage("Simple") as SimplePopup;
                if ( popup != null )
                {
                    popup.Title = "id_error";
                    popup.Body = "id_cm_update";
                }
            }
        }
    }

    /// <summary>
    /// This proceeds only if the connecting popup is still open. If the player cancelled, the popup
    /// reference is already null, and the refresh result is dropped without entering ChallengeMode.
    /// </summary>
    private void OnLeaderboardIDRefreshed( bool successful )
    {
        if ( m_connectingPopup != null ) {
            m_connectingPopup.Close();
            m_connectingPopup = null;

            if ( successful ) {
                GotoChallengeMode();
            }
        }
    }

    /// <summary>
    /// Detaching the login handler makes a later login result do nothing, and the null popup makes
    /// OnLeaderboardIDRefreshed do nothing as well.
    /// </summary>
    private void OnConnectCanceled() {
        m_connectingPopup = null;
        LoginToMGS.Instance.OnMGSLoggedIn -= OnMGSLoggedIn;
    }

    //Journey functions
    public int CheckSuppliesVIP(JourneyItem item) {
        if (CheckSuppliesEmpty()) {
            return PersistentGameData.Instance.IsVIP ?  1 : 0;
        } else {
            return 0;
        }
    }

    public int CheckSuppliesNonVIP(JourneyItem item) {
        if (CheckSuppliesEmpty()) {
            return !PersistentGameData.Instance.IsVIP ? 1 : 0;
        } else {
            return 0;
        }
    }

    /// <summary>
    /// Returns whole days since the profile was created, using local time, and returns 0 for VIP
    /// players. TimeSpan.Days truncates, so 1 day and 23 hours gives 1.
    /// </summary>
    public int CheckUpsellDays(JourneyItem item) {
        if ( !PersistentGameData.Instance.IsVIP ) {
            DateTime now = DateTime.Now;
            DateTime profileCreated = PersistentGameData.Instance.ProfileCreationTime;
            TimeSpan timeDiff = now- profileCreated;
            return timeDiff.Days;
        }

        return 0;
    }

    /// <summary>
    /// Non-VIP players get the session count that StartCountingFirstUpsellSessions sets, and VIP
    /// players get 0.
    /// </summary>
    public int CheckUpsellSessionsFirst(JourneyItem item) {
        if ( !PersistentGameData.Instance.IsVIP ) {
            return PersistentGameData.Instance.NumSessionsSinceFirstUpsell;
        }

        return 0;
    }

    public int CheckUpsellSessionsSecond(JourneyItem item) {
        if ( !PersistentGameData.Instance.IsVIP ) {
            return PersistentGameData.Instance.NumSessionsSinceSecondUpsell;
        }

        return 0;
    }

    /// <summary>
    /// Both daily checks depend on AreDailiesComplete and differ only in whether the player must be
    /// VIP.
    /// </summary>
    public int CheckDailyAssignmentsComplete(JourneyItem item) {
        if ( ! PersistentGameData.Instance.IsVIP && AreDailiesComplete() ) {
            return 1;
        }

        return 0;
    }

    public int CheckDailyAssignmentsCompleteVIP(JourneyItem item) {
        if ( PersistentGameData.Instance.IsVIP && AreDailiesComplete() ) {
            return 1;
        }

        return 0;
    }

    /// <summary>
    /// This is false unless the battle just played belonged to a DailyAssignment ladder.
    /// </summary>
    public bool AreDailiesComplete()
    {
        if (MissionSettings.Instance != null && MissionSettings.Instance.CurrentBattleSettings != null && MissionSettings.Instance.CurrentBattleSettings.LadderType == LadderData.LadderMissionType.DailyAssignment)
        {
            // This ladder is complete if the next DA mission to do is free (i.e. there are no DA missions left to complete today).
            return !PersistentGameData.Instance.IsDailyChallengeFree(MissionSettings.Instance.CurrentBattleSettings.LadderID);
        }

        return false;
    }

    /// <summary>
    /// The shown flag is per ladder, keyed by the last battle's LadderID. ShownDailyComplete sets
    /// it.
    /// </summary>
    public int HasShownDailiesComplete( JourneyItem item ) {
        if ( PersistentGameData.Instance != null && MissionSettings.Instance != null && MissionSettings.Instance.CurrentBattleSettings != null ) {
            return PersistentGameData.Instance.HasShownDailyComplete( MissionSettings.Instance.CurrentBattleSettings.LadderID )? 1 : 0;
        }

        return 0;
    }

    public int HasCompletedDailiesOnce( JourneyItem item ) {
        if ( PersistentGameData.Instance != null) {
            return PersistentGameData.Instance.HasCompletedDailiesOnce ? 1 : 0;
        }

        return 0;
    }

    /// <summary>
    /// Returns the player level only when no camo and no swatch are owned, otherwise 0. A level
    /// threshold on this value therefore applies only to players without cosmetics.
    /// </summary>
    public int CheckCosmeticsPurchased(JourneyItem item) {
        Shop shop = PersistentGameObject.Instance.Shop;
        ShopItem[] camos = shop.GetOwnedItemsOfType(ShopItem.ShopItemType.Camo);
        ShopItem[] swatches = shop.GetOwnedItemsOfType(ShopItem.ShopItemType.Swatch);
        
        if (camos.Length == 0 && swatches.Length == 0) {
            return PersistentGameData.Instance.PlayerLevel;
        }

        return 0;
    }

    public int CheckBattlesSinceLastDeal(JourneyItem item) {
        return PersistentGameData.Instance.NumBattlesSinceLastDeal;
    }

    /// <summary>
    /// Random.Range with int bounds excludes the maximum, so this returns 0 to 99. A condition such
    /// as below 30 passes about 30 percent of the time.
    /// </summary>
    public int CheckShowTankDeal(JourneyItem item) {
        int randomVal = UnityEngine.Random.Range( 0, 100 );
        return randomVal;
    }

    /// <summary>
    /// Returns 1 once a deal has been recorded for the current tier or a higher one.
    /// ShownTankDealCurrentTier records it.
    /// </summary>
    public int CheckDealShownThisTier(JourneyItem item) {
        return (PersistentGameData.Instance.CurrentUnlockedTier <= PersistentGameData.Instance.LastTierDeal )? 1 : 0;
    }

    /// <summary>
    /// Returns 0 when the unlocked tier is above the ladder manager's highest available tier,
    /// before any tank lookup is made.
    /// </summary>
    public int CheckHasValidTankForDealOne(JourneyItem item) {
        if ( PersistentGameData.Instance.CurrentUnlockedTier <= PersistentGameObject.Instance.LadderManager.MaxAvailableTier ) {
            PlayerTank[] validTanks = TankManager.Instance.GetUnownedTanksOnTier( PersistentGameData.Instance.CurrentUnlockedTier, true );
            return validTanks.Length > 0 ? 1 : 0;
        }

        return 0;
    }

    /// <summary>
    /// This uses the clamped tier and passes the negation of CanRedeemFreeTank as the lookup flag.
    /// </summary>
    public int CheckHasValidTankForDealTwo(JourneyItem item) {
        PlayerTank[] validTanks = TankManager.Instance.GetUnownedTanksOnTier( PersistentGameData.Instance.ClampedUnlockedTier , !PersistentGameData.Instance.CanRedeemFreeTank() );
        return validTanks.Length > 0 ? 1 : 0;
    }

    public int CheckLowerTierBattles(JourneyItem item) {
        int lowerTierBattles = PersistentGameData.Instance.NumBattlesInLowerTier;
        return lowerTierBattles;
    }

    public int CheckHasTankInCurrentTier(JourneyItem item) {
        PlayerTank[] tankList = TankManager.Instance.GetOwnedTanksInTier( PersistentGameData.Instance.CurrentUnlockedTier );
        int numTanks = tankList.Length;
        return (numTanks > 0)? 1 : 0;
    }

    public int CheckHasInvitedFriends(JourneyItem item) {
        return PersistentGameData.Instance.HasInvitedAnyFriends ? 1 : 0;
    }

    public int CheckNumBattlesPassedInSession(JourneyItem item) {
        return PersistentGameData.Instance.NumBattlesPassedInSession;
    }

    public int CheckNumTimesAppLaunched(JourneyItem item) {
        return PersistentGameData.Instance.NumTimesAppLaunched;
    }

    public int CheckPlayerLevel(JourneyItem item) {
        return PersistentGameData.Instance.PlayerLevel;
    }

    /// <summary>
    /// The item is cast explicitly, so any item that is not a CampaignCompleteJourneyItem throws.
    /// Returns 1 when that tier's campaign ladder exists, its completion has not been both shared
    /// and collected, and the current mission index has reached the mission count. For example,
    /// index 10 of 10 missions gives 1, and index 9 gives 0.
    /// </summary>
    public int HasCompletedCampaignTier( JourneyItem item ) {
        if (  MissionSettings.Instance != null && PersistentGameObject.Instance != null ) {
            CampaignCompleteJourneyItem ccItem = (CampaignCompleteJourneyItem) item;
            LadderManager ladderManager = PersistentGameObject.Instance.LadderManager;
            List<LadderData> ladders = ladderManager.Ladders;
            LadderData campaignLadder = ladders.FirstOrDefault( l => l.Tier == ccItem.CompletedCampaignIndex && l.LadderType == LadderData.LadderMissionType.Campaign);
            if (campaignLadder != null && ShouldShowCampaignComplete( ccItem.CompletedCampaignIndex )) {
                int currentMission = PersistentGameData.Instance.GetCurrentMissionForLadder( campaignLadder.LadderID );
                return (currentMission >= campaignLadder.Missions.Count) ? 1 : 0;
            }
        }
        
        return 0;
    }

    /// <summary>
    /// This stays true until the completion for that tier has been both shared and collected.
    /// </summary>
    private bool ShouldShowCampaignComplete( int tier ) {
        return !CampaignCompletePopup.HasShared(tier) || !CampaignCompletePopup.HasCollected( tier ); 
    }

    public int CheckUnlockedTier(JourneyItem item) {
        return PersistentGameData.Instance.CurrentUnlockedTier;
    }

    /// <summary>
    /// Returns the current mission index in the campaign ladder for the unlocked tier, or 0 if
    /// there is no such ladder.
    /// </summary>
    public int CheckCurrentCampaignMission( JourneyItem item ) {
        if ( PersistentGameObject.Instance != null && PersistentGameData.Instance != null ) {
            LadderManager ladderManager = PersistentGameObject.Instance.LadderManager;
            List<LadderData> ladders = ladderManager.Ladders;
            LadderData campaignLadder = ladders.FirstOrDefault( l => l.Tier == PersistentGameData.Instance.CurrentUnlockedTier && l.LadderType == LadderData.LadderMissionType.Campaign );
            if ( campaignLadder != null ) {
                int currentMission = PersistentGameData.Instance.GetCurrentMissionForLadder( campaignLadder.LadderID );
                return currentMission;
            }
        }

        return 0;
    }

    /// <summary>
    /// Returns whole days since the stored invite display time, using local time like
    /// ShownInviteFriends.
    /// </summary>
    public int CheckDaysSinceInviteDisplayed(JourneyItem item) {
        DateTime displayTime = PersistentGameData.Instance.TimeSinceInviteDisplayed;
        return (DateTime.Now - displayTime).Days;
    }

    public int CheckSessionsSinceInviteDisplayed(JourneyItem item) {
        return PersistentGameData.Instance.NumSessionsSinceInviteDisplayed;
    }

    /// <summary>
    /// Setting the counter to 1 makes CheckUpsellSessionsFirst report a nonzero count from this
    /// point on. Like the other setters, this returns 0.
    /// </summary>
    public int StartCountingFirstUpsellSessions(JourneyItem item) {
        PersistentGameData.Instance.NumSessionsSinceFirstUpsell = 1;
        return 0;
    }

    public int StartCountingSecondUpsellSessions(JourneyItem item) {
        PersistentGameData.Instance.NumSessionsSinceSecondUpsell = 1;
        return 0;
    }

    public int ResetBattlesCount(JourneyItem item) {
        PersistentGameData.Instance.NumBattlesSinceLastDeal = 0;
        return 0;
    }

    /// <summary>
    /// This clears both counters read by CheckBattlesSinceLastDeal and CheckLowerTierBattles.
    /// </summary>
    public int ResetSalesCounts(JourneyItem item) {
        PersistentGameData.Instance.NumBattlesSinceLastDeal = 0;
        PersistentGameData.Instance.NumBattlesInLowerTier = 0;
        return 0;
    }

    public int CompletedDailiesOnce( JourneyItem item ) {
        if ( PersistentGameData.Instance != null) {
            PersistentGameData.Instance.HasCompletedDailiesOnce = true;
        }
        return 0;
    }

    public int ShownDailyComplete(JourneyItem item) {
        if ( MissionSettings.Instance != null && MissionSettings.Instance.CurrentBattleSettings != null ) {
            PersistentGameData.Instance.SetDailyCompleteShown( MissionSettings.Instance.CurrentBattleSettings.LadderID, true );
        }
        return 0;
    }

    public int ShownTankDealCurrentTier(JourneyItem item) {
        PersistentGameData.Instance.LastTierDeal = PersistentGameData.Instance.CurrentUnlockedTier;
        return 0;
    }

    public int ShownInviteFriends(JourneyItem item) {
        //Not actually showing it, because we don't have access to the popup object at this point.  We might need it at some point,
        //and we also want to keep comparisons down.
        PersistentGameData.Instance.TimeSinceInviteDisplayed = DateTime.Now;
        // Resets the session count read by CheckSessionsSinceInviteDisplayed together with the
        // timestamp.
        PersistentGameData.Instance.NumSessionsSinceInviteDisplayed = 0;
        return 0;
    }

    public int CheckSuppliesEmpty(JourneyItem item) {
        return CheckSuppliesEmpty() ? 1 : 0;
    }

    /// <summary>
    /// With unlimited supplies this returns the fixed value 12 in place of the energy reading.
    /// </summary>
    public int CheckSuppliesCount(JourneyItem item) {
        if ( PersistentGameData.Instance.HasUnlimitedSupplies ) {
            return 12;
        }
        return SuppliesSystem.Instance.CurrentEnergy;
    }

    /// <summary>
    /// Unlimited supplies never count as empty. Otherwise, empty means the energy is exactly zero.
    /// </summary>
    private bool CheckSuppliesEmpty() {
        if ( PersistentGameData.Instance.HasUnlimitedSupplies ) return false;
        return SuppliesSystem.Instance.CurrentEnergy == 0;
    }

    /// <summary>
    /// Returns 1 when supplies are empty and at least one free supply is listed.
    /// </summary>
    public int CheckAwardFreeSupplies( JourneyItem item ) {
        if ( CheckSuppliesEmpty() && SuppliesSystem.Instance.FreeSupplies.Count > 0 ) {
            return 1;
        }

        return 0;
    }

    public int CheckIsPlayerVIP( JourneyItem item ) {
        return PersistentGameData.Instance.IsVIP ? 1 : 0;
    }

    #endregion

    #region Placement

    /// <summary>
    /// Only the first call after a played game looks at the result. A win requests nothing. A loss
    /// count that is a positive multiple of the rule requests level_failed_ad (rule 3: 6 losses
    /// gives level_failed_ad, 4 gives garage_ad). Any other case requests garage_ad. On later
    /// calls, garage_ad is requested unless the previous screen is missing or is ScreenCapture.
    /// </summary>
    public void HandlePlacements()
    {
        if( PlacementManager.Instance != null )
        {
            if( !m_firstTime || !FrontendManager.GamePlayed )
            {
                if ( FrontendManager.Instance.PreviousScreen != null && FrontendManager.Instance.PreviousScreen.name != "ScreenCapture" )
                {
                    PlacementManager.ContentRequest( "garage_ad" );
                }
            }
            else
            {
                // The zero check on the rule keeps the modulo below from using a zero divisor.
                if (GameResults.Instance.CurrentGameResult == GameResults.GameResult.Win)
                {
                }
                else if ( PlacementManager.Instance.Rules.m_consecutiveLosses != 0 && PersistentGameData.Instance.TotalConsecutiveLosses > 0 && PersistentGameData.Instance.TotalConsecutiveLosses % PlacementManager.Instance.Rules.m_consecutiveLosses == 0 )
                {
                    PlacementManager.ContentRequest("level_failed_ad");
                }
                else
                {
                    PlacementManager.ContentRequest("garage_ad");
                }
            }
        }

        // This is cleared even when there is no PlacementManager.
        m_firstTime = false;
    }



    #endregion
}
