/*
 * Drives the post-battle results screen. On each activation it updates persistent battle counters
 * and scores, starts the stats, rewards and optional challenge panels, and requests ad placements.
 * Its button callbacks send analytics and then leave for the front end or the supplies path, or
 * restart the battle. Rewards and tank statistics are only committed on the way out, through
 * RewardPlayer, which each exit and restart path calls before the scene changes or the level
 * resets. For multiplayer challenges, Update pumps a small submission state machine that sends the
 * player's turn to the challenge service, and the Next button waits on that state. The parameter
 * fields are shared scratch space that each handler refills before building a semicolon-separated
 * analytics payload.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MobileGameServices.DtoModels;
using Elvevik.MGS.MGSClient;

public class PostGame : MonoBehaviour
{
    #region serialized variables
    /// <summary>
    /// Two-page panel: ResetAnimations puts it on page 1 with the cached spring strength, and
    /// SkipAnimations moves it to page 2 with a strength of 30.
    /// </summary>
    [SerializeField]
    private UISpringPanel m_resultsSpringPanel;
    [SerializeField]
    private GameObject m_pageMarkerParent;
    [SerializeField]
    private UIButtonDisable m_retryBtnDisable;
    [SerializeField]
    private UISprite m_retryBackgroundImage;
    [SerializeField]
    private UISprite m_retryBtnIcon;
    [SerializeField]
    private UILabel m_retryLabel;
    [SerializeField]
    private UIButtonDisable m_tuneUpBtnDisable;
    [SerializeField]
    private UISprite m_tuneUpBackgroundImage;
    [SerializeField]
    private UISprite m_tuneUpBtnIcon;
    [SerializeField]
    private UILabel m_tuneUpBtnText;
    [SerializeField]
    private StatsPanelScript m_statsPageRoot;
    [SerializeField]
    private RewardsPanelScript m_rewardsPageRoot;
    [SerializeField]
    private ResultsChallengePanel m_resultsChallengeRoot;
    /// <summary>
    /// Animation components whose clip states SkipAnimations jumps to their end and ResetAnimations
    /// rewinds to time 0; every state in each component is touched, not only the default clip.
    /// </summary>
    [SerializeField]
    private Animation[] m_animationsToSkip;
    [SerializeField]
    private ChallengeScoreData m_challengeScoreData;
    [SerializeField]
    private BattleHUDConnector m_hudConnector;
    /// <summary>
    /// Sprite name shown in the restart confirmation popup built by OnRetryClicked.
    /// </summary>
    [SerializeField]
    private string m_restartImageName = "help_arms_dealer";
    /// <summary>
    /// When true, Awake leaves the object active so the screen can run on its own; otherwise it
    /// stays hidden until something activates it.
    /// </summary>
    [SerializeField]
    private bool m_test = false;

    /// <summary>
    /// Total submission attempts, first try included, before the challenge turn is marked as
    /// failed. With 2, OnFailedSubmission retries once and gives up on the second failure; 1 or
    /// less gives up on the first failure.
    /// </summary>
    [SerializeField]
    private int m_maxSubmissionAttempts = 2;
    #endregion

    #region private variables
    /// <summary>
    /// Spring strength read from the panel in Awake, before SkipAnimations can raise it to 30, so
    /// that ResetAnimations can restore it.
    /// </summary>
    private float m_defaultSpringStrength = 0f;
    /// <summary>
    /// Set by StartScreen and cleared on restart. While it is true, a mouse or touch press in
    /// Update skips the intro animations.
    /// </summary>
    private bool m_started = false;
    /// <summary>
    /// Makes SkipAnimations run at most once until ResetAnimations clears it.
    /// </summary>
    private bool m_hasSkippedAnimations = false;

    /// <summary>
    /// Submission state for multiplayer challenge turns. Only ChangeSubmissionState writes it, and
    /// Update advances it each frame while the current ladder is a multiplayer challenge.
    /// </summary>
    private TurnSubmitState m_submitState = TurnSubmitState.NotAttempted;
    /// <summary>
    /// Counts failures reported through OnFailedSubmission. It is never reset here, so the retry
    /// limit applies across the component's lifetime.
    /// </summary>
    private int m_failedSubmissionAttempts = 0;
    /// <summary>
    /// Blocking popup opened by OnNextClicked while a submission is pending. ChangeSubmissionState
    /// closes it when a final state is reached. Its being null tells that code the player has not
    /// pressed Next yet.
    /// </summary>
    private SimplePopup m_submittingTurnPopup;

    /// <summary>
    /// Scratch values for the analytics payloads, overwritten by Start and by each button handler
    /// before a string is built. Where a handler skips an assignment, such as parameter2 when no
    /// threat is recorded, the value left by the previous handler is sent.
    /// </summary>
    string parameter0 = null;
    string parameter1 = null;
    string parameter2 = null;
    string parameter3 = null;
    string parameter4 = null;
    string parameter5 = null;
    string parameter6 = null;
    string parameter7 = null;
    bool parameter8;
    string parameter9;
    int parameter10;


    /// <summary>
    /// Reward currency tag, amount and resulting balance sent with Mission_Result and the challenge
    /// events. The balance is the stored cash or gold plus the reward, because RewardPlayer only
    /// credits the reward when the screen is left.
    /// </summary>
    string cashorgold = null;
    int currrencyvalue = 0;
    int AccountBalance = 0;
    #endregion

    #region public properties
    public UnityEngine.Camera UICamera { get; set; }

    public BattleHUDConnector HUDConnector
    {
        // Lets the battle scene hand over its connector at run time in place of the Inspector
        // value. The restart, supplies and shop paths reach the battle controller through it.
        set { m_hudConnector = value; }
    }
    #endregion

    #region public functions
    // Update is called once per frame
    void Update()
    {
        // Any click or touch after StartScreen fast-forwards the intro animations; SkipAnimations
        // itself ignores repeat calls.
        if (m_started && Input.GetMouseButtonDown(0))
        {
            SkipAnimations();
        }

        // The back key on this screen while paused acts as Next, once a press.
        if(BackKeyEnums.m_gameState == gameState.GameState_PAUSE && BackKeyEnums.m_menuState != menuState.MenuState_MenuConstsEnd
            && BackKeyEnums.m_activeBackKey && BackKeyEnums.m_exitBackKey && GlobalHUD.m_IngameState == Battle.BattleConstants.BattleState.PostGame)
        {
            // StartScreen put the game into the pause state, so a back key press on the results
            // screen takes the same route as the Next button. Clearing m_exitBackKey after the
            // call stops one press from firing again on later frames.
            OnNextClicked(null);
            BackKeyEnums.m_exitBackKey = false;
        }

        // The challenge state machine is pumped every frame for multiplayer challenge ladders from
        // the first frame the screen is active, so submission starts without the player pressing
        // anything.
        if (MissionSettings.Instance != null &&
            MissionSettings.Instance.CurrentBattleSettings != null &&
            MissionSettings.Instance.CurrentBattleSettings.LadderType == LadderData.LadderMissionType.MultiplayerChallenge)
        {
            UpdateChallengeSubmission();
        }
    }

    // Use this for initialization
    void Awake()
    {
        // disable object unless told not to in Inspector
        if (!m_test)
            gameObject.SetActive(false);

        // Cached here because SkipAnimations overrides the spring strength and ResetAnimations
        // needs the Inspector value back.
        m_defaultSpringStrength = m_resultsSpringPanel.SpringStrength;
    }

    /// <summary>
    /// Unity calls Start once, after the first OnEnable. The Mission_Result or challenge analytics
    /// here are therefore sent only the first time the screen is shown, while OnEnable's counters
    /// update on every activation. By this point OnEnable has already called the rewards panel's
    /// StartScreen, whose totals are read below.
    /// </summary>
    void Start()
    {
        // Stays null for any result other than Win or Loss, which then concatenates into the
        // payload as an empty field.
        string WinLostTxt = null;
        switch (GameResults.Instance.CurrentGameResult)
        {
            case GameResults.GameResult.Win:
                WinLostTxt = "Win";
                break;
            case GameResults.GameResult.Loss:
                WinLostTxt = "Lost";
                break;
            default:
                break;
        }

        if (!RalletecMobileAnalyticsManager.ISChallengeMode)
        {
            if ((MissionSettings.Instance != null) && (SuppliesSystem.Instance != null))
            {
                // MissionNumber is shown one-based: MissionNumber 3 gives parameter1 "4", and
                // parameter0 later becomes the ladder type name followed by "_4".
                this.parameter0 = MissionSettings.Instance.CurrentBattleSettings.LadderType.ToString();
                this.parameter1 = (MissionSettings.Instance.CurrentBattleSettings.MissionNumber + 1).ToString();
                // Fallback threat text, replaced by the localised threat name only when a threat
                // is recorded.
                this.parameter2 = "unkown";

                if ((GameResults.Instance != null) && (GameResults.Instance.Threat != null))
                {
                    this.parameter2 = Localiser.Instance.GetString(GameResults.Instance.Threat.ToString());
                }

                this.parameter3 = MissionSettings.Instance.CurrentPlayerTank.MetaData.TankName;
                this.parameter4 = MissionSettings.Instance.CurrentEnemyTank.MetaData.TankName;;
                this.parameter5 = MissionSettings.Instance.CurrentPlayerTank.Class.ToString();
                this.parameter6 = MissionSettings.Instance.CurrentEnemyTank.Class.ToString();
                this.parameter7 = string.Empty;
                this.parameter8 = PersistentGameData.Instance.IsVIP;
                this.parameter9 = WinLostTxt;
                this.parameter10 = SuppliesSystem.Instance.CurrentEnergy;
                this.parameter0 = this.parameter0 + "_" + this.parameter1;

                // Gold takes priority: any gold reward reports tag "1" with the gold amount,
                // otherwise tag "3" with the cash amount. For example, 0 gold, 250 cash and 1000
                // stored cash send "3", "250" and "1250".
                if (m_rewardsPageRoot.TotalGoldReward > 0)
                {
                    cashorgold = "1";
                    currrencyvalue = m_rewardsPageRoot.TotalGoldReward;
                    AccountBalance = PersistentGameData.Instance.Gold + currrencyvalue;
                }
                else
                {
                   cashorgold = "3";
                   currrencyvalue = m_rewardsPageRoot.TotalCashReward;
                   AccountBalance = PersistentGameData.Instance.Cash + currrencyvalue;
                }

                if (UnityEngine.Debug.isDebugBuild)
                {
                    Debug.Log(",Mission name:" + parameter0 + ",Difficulty:" + parameter1 + ",Threat:" + parameter2 + ",playerTankName:" + parameter3 + ",enemyyankname" + parameter4);
                    Debug.Log(",PlayerRank:" + parameter5 + ",EnemyRank:" + parameter6 +
                        ",VIP:" + parameter8 + ",Energy:" + parameter10+",levelreward"+currrencyvalue+",TotalCash"+AccountBalance);
                    Debug.Log("currrencyvalue.ToString():m_rewardsPageRoot.TotalCashReward:" + currrencyvalue.ToString());
                    Debug.Log("AccountBalance:PersistentGameData.Instance.Cash.ToString():" + AccountBalance);
                }

                if (UnityEngine.Debug.isDebugBuild)
                {
                    Debug.Log("#########################################Mission_Result######################################### Event Triggered ##################");
                }
                // Eleven fields in order: ladder_mission, empty, threat, player tank, enemy tank,
                // player tank class, enemy tank class, empty action, VIP flag, Win or Lost text,
                // and energy. The currency tag, amount and balance follow as separate arguments.
                RalletecMobileAnalyticsManager.getInstance().SendEvent("Mission_Result", this.parameter0 + ";" + string.Empty + ";" + this.parameter2 +
                    ";" + this.parameter3 + ";" + this.parameter4 + ";" + this.parameter5 + ";" + this.parameter6 + ";" + this.parameter7
                                                                    + ";" + this.parameter8 + ";" + this.parameter9 + ";" + this.parameter10,
                 cashorgold, currrencyvalue.ToString(), AccountBalance.ToString());
            }
        }



        // if was a challenge match - send the challenge events.
        if (MissionSettings.Instance != null)
        {
            // Challenge path: the leading slots carry the two tank names and classes, and the rest
            // start empty.
            if ((RalletecMobileAnalyticsManager.ISChallengeMode))
            {
                this.parameter0 = MissionSettings.Instance.CurrentPlayerTank.MetaData.TankName;
                this.parameter1 = MissionSettings.Instance.CurrentEnemyTank.MetaData.TankName;
                this.parameter2 = MissionSettings.Instance.CurrentPlayerTank.Class.ToString();
                this.parameter3 = MissionSettings.Instance.CurrentEnemyTank.Class.ToString();
                this.parameter4 = string.Empty;
                this.parameter5 = string.Empty;
                this.parameter6 = string.Empty;
                this.parameter7 = string.Empty;
                this.parameter9 = string.Empty;

                // Same gold-first choice as the single-player branch; its values are used only by
                // Challenge_Won.
                if (m_rewardsPageRoot.TotalGoldReward > 0)
                {
                    cashorgold = "1";
                    currrencyvalue = m_rewardsPageRoot.TotalGoldReward;
                    AccountBalance = PersistentGameData.Instance.Gold + currrencyvalue;
                }
                else
                {
                    cashorgold = "3";
                    currrencyvalue = m_rewardsPageRoot.TotalCashReward;
                    AccountBalance = PersistentGameData.Instance.Cash + currrencyvalue;
                }

                if (UnityEngine.Debug.isDebugBuild)
                {
                    Debug.Log("##############################Challenge_Won#################################################### Event Triggered ##################");
                }

                // Challenge_Won is sent only on a win, while Challenge_Result below follows for
                // both outcomes.
                if (GameResults.Instance.CurrentGameResult == GameResults.GameResult.Win)
                {
                    //Notify
                    RalletecMobileAnalyticsManager.getInstance().SendEvent("Challenge_Won", this.parameter0 + ";" + this.parameter1 + ";" + this.parameter2 +
                        ";" + this.parameter3 + ";" + this.parameter4 + ";" + this.parameter5 + ";" + this.parameter6 + ";" + this.parameter7
                                                                    + ";" + string.Empty + ";" + this.parameter9 + ";" + string.Empty,
                 cashorgold, currrencyvalue.ToString(), AccountBalance.ToString());
                }

                // Rounds won fills the slot that holds the VIP flag in mission events, and the Win
                // or Lost text fills the slot that Challenge_Won sent empty.
                string x = BattleGameAB.Instance.Statistics.RoundsWon.ToString();
                this.parameter9 = WinLostTxt;

                // Challenge_Result always reports cash with tag "3", recomputing the balance from
                // stored cash, even when gold was awarded.
                cashorgold = "3";
                currrencyvalue = m_rewardsPageRoot.TotalCashReward;
                AccountBalance = PersistentGameData.Instance.Cash + currrencyvalue;

                RalletecMobileAnalyticsManager.getInstance().SendEvent("Challenge_Result", this.parameter0 + ";" + this.parameter1 +
                    ";" + this.parameter2 + ";" + this.parameter3 + ";" + this.parameter4 + ";" + this.parameter5 + ";" + this.parameter6 + ";" + this.parameter7
                                                                    + ";" + x + ";" + this.parameter9 + ";" + string.Empty,
                 cashorgold, currrencyvalue.ToString(), AccountBalance.ToString());
            }
        }

        // Rewinds the animations and returns to page 1. The spring panel is then given two pages,
        // the second being the one GoToRewardsPage moves to.
        ResetAnimations();
        m_resultsSpringPanel.SetTotalPages(2, m_pageMarkerParent);
    }

    /// <summary>
    /// Runs on each activation, including the first, before Start. It hides the rewards and
    /// challenge panels so that only a skip or their own reveal shows them, bumps persistent battle
    /// counters, starts the screen and requests ad placements for the result.
    /// </summary>
    void OnEnable()
    {
        m_rewardsPageRoot.gameObject.SetActive(false);

        if(m_resultsChallengeRoot != null)
            m_resultsChallengeRoot.gameObject.SetActive(false);

        // update no battles since last deal
        if (PersistentGameData.Instance != null)
        {
            PersistentGameData.Instance.NumBattlesSinceLastDeal++;
            PersistentGameData.Instance.NumBattlesPassedInSession++;

            // upgrade criteria metric 1 - 
            // battles completed without owning a tank in the current unlocked tier
            PlayerTank[] ownedTanks = TankManager.Instance.GetOwnedTanksInTier(PersistentGameData.Instance.CurrentUnlockedTier);
            // A player who owns no tank in the current unlocked tier has this battle counted
            // toward NumBattlesInLowerTier.
            if (ownedTanks.Length == 0)
            {
                PersistentGameData.Instance.NumBattlesInLowerTier++;
            }
            
            // upgrade criteria metric 2 - 
            // an affordable tank upgrade is available for purchase
            ShopItem cheapestUpgrade = TankManager.Instance.GetCheapestAffordableUpgrade();
            // Counts showings of the screen at which some upgrade was affordable.
            // CheckUpgradeCriteriaCount reads this counter and ResetUpgradeCriteriaCount zeroes
            // it.
            if (cheapestUpgrade != null)
            {
                PersistentGameData.Instance.UpgradePartCriteriaMetCount++;
            }
        }


        // start screen
        StartScreen();
        // Placement requests follow StartScreen: one for the results screen itself and one chosen
        // by result, where any result other than Win asks for the level-failed placement.
        PlacementManager.ContentRequest("results");

        if (GameResults.Instance.CurrentGameResult == GameResults.GameResult.Win)
        {
            PlacementManager.ContentRequest("mission_win_ad");
        }
        else
        {
            PlacementManager.ContentRequest("level_failed_ad");
        }
    }

    void OnDisable()
    {
        // blank
    }
    #endregion

    #region callback functions
    /// <summary>
    /// Leaves the results screen. For multiplayer challenges it defers to the submission state:
    /// while pending it only raises a blocking popup, and ChangeSubmissionState finishes the exit
    /// once the state settles; otherwise it shows the failure popup or leaves at once. Other modes
    /// send Mission_Won or Mission_Lost with action "NextBtn" and then go to the front end whether
    /// or not the analytics guard passed.
    /// </summary>
    private void OnNextClicked(GameObject button)
    {
        if (MissionSettings.Instance != null && MissionSettings.Instance.CurrentBattleSettings.LadderType == LadderData.LadderMissionType.MultiplayerChallenge)
        {
            Debug.Log("OnNextClicked - Challenge ");
            // Every non-final state, NotAttempted and AttemptingToSubmit included, counts as
            // pending here.
            if (m_submitState != TurnSubmitState.FailedSubmission && m_submitState != TurnSubmitState.SuccessfulSubmission)
            {
                //block the UI so the player can't change anything until submission has completed:
                if (m_submittingTurnPopup == null)
                {
                    // Created at most once. Disabling tap-through and the accept button keeps the
                    // player on this popup until ChangeSubmissionState closes it.
                    m_submittingTurnPopup = PopupManager.Instance.CreatePopUpMessage("ChallengeMessage", true) as SimplePopup;
                    m_submittingTurnPopup.CanTapThrough = false;
                    m_submittingTurnPopup.EnableAcceptButton(false);
                    m_submittingTurnPopup.Body = "id_cm_connecting";
                }
                //does nothing, just waits, submission has automatically been initiated by another call, see UpdateChallengeSubmission()
            }
            else
            {
                // The submission settled before Next was pressed, so no busy popup exists and the
                // exit happens here rather than in ChangeSubmissionState.
                if (m_submitState == TurnSubmitState.FailedSubmission)
                {
                    //the user failed to submit the challenge, so let them know:
                    SimplePopup p = PopupManager.Instance.CreatePopUpMessage("Simple") as SimplePopup;
                    p.Body = "id_cm_submission_failed";
                    p.OnClosed += GotoFrontend;
                }
                else
                {
                    //the user successfully submitted, send them on their way:
                    GotoFrontend();
                }
            }
        }
        else
        {
            Debug.Log("OnNextClicked - Not Challenge ");

            // The analytics event needs every one of these objects. If any is missing the event is
            // skipped, but the player still leaves.
            if (MissionSettings.Instance.CurrentBattleSettings != null &&
                        MissionSettings.Instance.CurrentPlayerTank != null &&
                        MissionSettings.Instance.CurrentEnemyTank != null &&
                        PersistentGameData.Instance.CurrentTank != null && SuppliesSystem.Instance != null)
            {
                this.parameter0 = MissionSettings.Instance.CurrentBattleSettings.LadderType.ToString();
                this.parameter1 = (MissionSettings.Instance.CurrentBattleSettings.MissionNumber + 1).ToString();

                if ((GameResults.Instance != null) && (GameResults.Instance.Threat != null))
                {
                    this.parameter2 = Localiser.Instance.GetString(GameResults.Instance.Threat.ToString());
                }

                this.parameter3 = MissionSettings.Instance.CurrentPlayerTank.MetaData.TankName;
                this.parameter4 = MissionSettings.Instance.CurrentEnemyTank.MetaData.TankName; ;
                this.parameter5 = MissionSettings.Instance.CurrentPlayerTank.Class.ToString();
                this.parameter6 = MissionSettings.Instance.CurrentEnemyTank.Class.ToString();
                this.parameter7 = "NextBtn";
                this.parameter8 = PersistentGameData.Instance.IsVIP;
                this.parameter9 = string.Empty;
                this.parameter10 = SuppliesSystem.Instance.CurrentEnergy;
                // Combined into the ladder type plus the one-based mission number, while the
                // separate number slot in the payload is sent empty.
                this.parameter0 = this.parameter0 + "_" + this.parameter1;

                Debug.Log("Mission name:" + parameter0 + ",Difficulty:" + parameter1 + ",Threat:" + parameter2 + ",playerTankName:" + parameter3 + ",enemyyankname" + parameter4);
                Debug.Log(",PlayerRank:" + parameter5 + ",EnemyRank:" + parameter6 +
                    ",VIP:" + parameter8 + ",Energy:" + parameter10);

                if (UnityEngine.Debug.isDebugBuild)
                {
                    Debug.Log("#####OnNextClicked ##Mission_Won####### Event Triggered ###Mission_Lost###############");
                }
                // A result other than Win or Loss sends no mission event.
                if (GameResults.Instance.CurrentGameResult == GameResults.GameResult.Win)
                {
                    Cheats.Log("VICTORY");
                    //Notify
                    RalletecMobileAnalyticsManager.getInstance().SendEvent("Mission_Won", this.parameter0 + ";" + string.Empty + ";" + this.parameter2 +
                        ";" + this.parameter3 + ";" + this.parameter4 + ";" + this.parameter5 + ";" + this.parameter6 + ";" + this.parameter7
                                                                        + ";" + this.parameter8 + ";" + this.parameter9 + ";" + this.parameter10,
                     string.Empty, string.Empty, string.Empty);
                }
                else if (GameResults.Instance.CurrentGameResult == GameResults.GameResult.Loss)
                {
                    //Notify for level lost
                    RalletecMobileAnalyticsManager.getInstance().SendEvent("Mission_Lost", this.parameter0 + ";" + string.Empty + ";" + this.parameter2 +
                        ";" + this.parameter3 + ";" + this.parameter4 + ";" + this.parameter5 + ";" + this.parameter6 + ";" + this.parameter7
                                                                        + ";" + this.parameter8 + ";" + this.parameter9 + ";" + this.parameter10,
                     string.Empty, string.Empty, string.Empty);

                    Cheats.Log("LOSS");
                }
            }

            GotoFrontend();
        }
    }

    /// <summary>
    /// Sends the same mission analytics as Next, with action "ShareBtnBtn", and then starts an
    /// end-of-battle share. The share is requested even if the analytics guard fails, and the two
    /// share events are logged only when the callback reports success.
    /// </summary>
    private void OnShareClicked(GameObject button)
    {
        if (MissionSettings.Instance.CurrentBattleSettings != null &&
                        MissionSettings.Instance.CurrentPlayerTank != null &&
                        MissionSettings.Instance.CurrentEnemyTank != null &&
                        PersistentGameData.Instance.CurrentTank != null && SuppliesSystem.Instance != null)
        {
            this.parameter0 = MissionSettings.Instance.CurrentBattleSettings.LadderType.ToString();
            this.parameter1 = (MissionSettings.Instance.CurrentBattleSettings.MissionNumber + 1).ToString();

            if ((GameResults.Instance != null) && (GameResults.Instance.Threat != null))
            {
                this.parameter2 = Localiser.Instance.GetString(GameResults.Instance.Threat.ToString());
            }

            this.parameter3 = MissionSettings.Instance.CurrentPlayerTank.MetaData.TankName;
            this.parameter4 = MissionSettings.Instance.CurrentEnemyTank.MetaData.TankName; ;
            this.parameter5 = MissionSettings.Instance.CurrentPlayerTank.Class.ToString();
            this.parameter6 = MissionSettings.Instance.CurrentEnemyTank.Class.ToString();
            this.parameter7 = "ShareBtnBtn";
            this.parameter8 = PersistentGameData.Instance.IsVIP;
            this.parameter9 = string.Empty;
            this.parameter10 = SuppliesSystem.Instance.CurrentEnergy;
            this.parameter0 = this.parameter0 + "_" + this.parameter1;

            if (UnityEngine.Debug.isDebugBuild)
            {
                Debug.Log("#######OnShareClicked####### Event Triggered ##################");
            }

            if (GameResults.Instance.CurrentGameResult == GameResults.GameResult.Win)
            {
                Cheats.Log("VICTORY");
                //Notify
                RalletecMobileAnalyticsManager.getInstance().SendEvent("Mission_Won", this.parameter0 + ";" + string.Empty + ";" + this.parameter2 +
                    ";" + this.parameter3 + ";" + this.parameter4 + ";" + this.parameter5 + ";" + this.parameter6 + ";" + this.parameter7
                                                                    + ";" + this.parameter8 + ";" + this.parameter9 + ";" + this.parameter10,
                 string.Empty, string.Empty, string.Empty);

            }
            else if (GameResults.Instance.CurrentGameResult == GameResults.GameResult.Loss)
            {
                //Notify for level lost
                RalletecMobileAnalyticsManager.getInstance().SendEvent("Mission_Lost", this.parameter0 + ";" + string.Empty + ";" + this.parameter2 +
                    ";" + this.parameter3 + ";" + this.parameter4 + ";" + this.parameter5 + ";" + this.parameter6 + ";" + this.parameter7
                                                                    + ";" + this.parameter8 + ";" + this.parameter9 + ";" + this.parameter10,
                 string.Empty, string.Empty, string.Empty);

                Cheats.Log("LOSS");
            }
        }

        // The callback may run after this method returns, so it reads cash, gold, level and energy
        // as they are at that moment rather than at the click.
        MonoSingleton<Elvevik.Social.SocialManager>.Instance.Share("END_OF_BATTLE", (success, shareMethod) =>
        {
            if (success)
            {
                // A fresh id is made for each successful share, and only the second event carries
                // it.
                string ID = Guid.NewGuid().ToString();
                AnalyticsManager.Instance.LogEvent(new Social_Share()
                {
                    SocialMedium = shareMethod.ToString(),
                    Success = success,
                    ShareID = "END_OF_BATTLE",
                    Cash = PersistentGameData.Instance.Cash,
                    Gold = PersistentGameData.Instance.Gold,
                    PlayerLevel = PersistentGameData.Instance.PlayerLevel,
                    Energy = SuppliesSystem.Instance.CurrentEnergy,
                });

                AnalyticsManager.Instance.LogEvent(new Social_Share2()
                {
                    ShareGUID = ID,
                    RewardType = "",
                    UIScreen = "ResultsScene",
                    SessionTime = MonoSingleton<SessionTimer>.Instance.GetTotalSessionTime(),
                });
            }
        });
    }

    /// <summary>
    /// Offers a restart. Without mission settings it restarts directly. Otherwise it does nothing
    /// unless the retry button is enabled, which StartScreen allows only for losses outside daily
    /// assignments and multiplayer challenges.
    /// </summary>
    private void OnRetryClicked(GameObject button)
    {
        if (MissionSettings.Instance == null)
        {
            // dev hack redirect
            OnRestartSuccess();
            return;
        }

        if (m_retryBtnDisable.Enabled == true)
        {
            BattleSettings settings = MissionSettings.Instance.CurrentBattleSettings;
            // A null or empty valid-tank list allows any tank; otherwise the current tank must
            // equal one of the entries. For example, with the list {A, B}, current tank B becomes
            // true in the loop, while current tank C stays false and shows the invalid-tank popup.
            bool validTank = settings.m_validTanks == null;
            if (settings.m_validTanks != null)
            {
                // this isn't accurate for story mode missions beyond First Blood - switchable user tanks and npc tanks
                // should be being blocked out in MissionIntro.cs::StartMission() .
                validTank |= settings.m_validTanks.Length == 0;
                for (int i = 0; i < settings.m_validTanks.Length; ++i)
                {
                    validTank |= PersistentGameData.Instance.CurrentTank == settings.m_validTanks[i];
                }
            }
            if (validTank == false)
            {
                PopupManager.Instance.CreatePopUpMessage("InvalidTankPopup");
            }
            else
            {
                TwoButtonPopup twoButtonPopup = PopupManager.Instance.CreatePopUpMessage("TwoButtonPopup", true) as TwoButtonPopup;
                twoButtonPopup.Image = m_restartImageName;
                twoButtonPopup.PopupDisplayMode = TwoButtonPopup.DisplayMode.Image;
                // A restart costs the battle's supply count in energy. With enough energy,
                // confirming restarts; otherwise confirming leaves through GoToSuppliesPopup.
                if (SuppliesSystem.Instance.HasEnoughEnergy(m_hudConnector.BattleController.ActiveBattleSettings.m_numberOfSupplies))
                {
                    twoButtonPopup.TitleID = Localiser.Instance.GetString("id_restart_supplies_title");
                    twoButtonPopup.BodyID = Localiser.Instance.GetString("id_restart_supplies_body", m_hudConnector.BattleController.ActiveBattleSettings.m_numberOfSupplies);
                    twoButtonPopup.OnSuccess += OnRestartSuccess;
                }
                else
                {
                    twoButtonPopup.TitleID = Localiser.Instance.GetString("id_not_enough_supplies_restart_title");
                    twoButtonPopup.BodyID = Localiser.Instance.GetString("id_not_enough_supplies_restart_body");
                    twoButtonPopup.OnSuccess += GoToSuppliesPopup;
                }
            }
        }
    }

    /// <summary>
    /// Outside challenge mode it sends Mission_Won or Mission_Lost with action "TuneBtn". In
    /// challenge mode it sends a Challenge event whose first field is "TuneUp" and whose other ten
    /// are empty. Either way the tune-up popup then opens, and the battle is neither left nor
    /// rewarded here.
    /// </summary>
    private void OnTuneUpClicked(GameObject button)
    {
        if (RalletecMobileAnalyticsManager.ISChallengeMode == false)
        {
            this.parameter0 = MissionSettings.Instance.CurrentBattleSettings.LadderType.ToString();
            this.parameter1 = (MissionSettings.Instance.CurrentBattleSettings.MissionNumber + 1).ToString();

            if ((GameResults.Instance != null) && (GameResults.Instance.Threat != null))
            {
                this.parameter2 = Localiser.Instance.GetString(GameResults.Instance.Threat.ToString());
            }

            this.parameter3 = MissionSettings.Instance.CurrentPlayerTank.MetaData.TankName;
            this.parameter4 = MissionSettings.Instance.CurrentEnemyTank.MetaData.TankName; ;
            this.parameter5 = MissionSettings.Instance.CurrentPlayerTank.Class.ToString();
            this.parameter6 = MissionSettings.Instance.CurrentEnemyTank.Class.ToString();
            this.parameter7 = "TuneBtn";
            this.parameter8 = PersistentGameData.Instance.IsVIP;
            this.parameter9 = string.Empty;
            this.parameter10 = SuppliesSystem.Instance.CurrentEnergy;
            this.parameter0 = this.parameter0 + "_" + this.parameter1;

            if (UnityEngine.Debug.isDebugBuild)
            {
                Debug.Log("########OnTuneUpClicked###### Event Triggered ##################");
            }

            if (GameResults.Instance.CurrentGameResult == GameResults.GameResult.Win)
            {
                Cheats.Log("VICTORY");
                //Notify
                RalletecMobileAnalyticsManager.getInstance().SendEvent("Mission_Won", this.parameter0 + ";" + string.Empty + ";" + this.parameter2 +
                    ";" + this.parameter3 + ";" + this.parameter4 + ";" + this.parameter5 + ";" + this.parameter6 + ";" + this.parameter7
                                                                    + ";" + this.parameter8 + ";" + this.parameter9 + ";" + this.parameter10,
                 string.Empty, string.Empty, string.Empty);

            }
            else if (GameResults.Instance.CurrentGameResult == GameResults.GameResult.Loss)
            {
                //Notify for level lost
                RalletecMobileAnalyticsManager.getInstance().SendEvent("Mission_Lost", this.parameter0 + ";" + string.Empty + ";" + this.parameter2 +
                    ";" + this.parameter3 + ";" + this.parameter4 + ";" + this.parameter5 + ";" + this.parameter6 + ";" + this.parameter7
                                                                    + ";" + this.parameter8 + ";" + this.parameter9 + ";" + this.parameter10,
                 string.Empty, string.Empty, string.Empty);

                Cheats.Log("LOSS");
            }
        }
        else
        {
            if (PersistentGameData.Instance != null)
            {
                Debug.Log("Challenge_Tuneup");
                this.parameter0 = PersistentGameData.Instance.TotalTuneUps().ToString();
                RalletecMobileAnalyticsManager.getInstance().SendEvent("Challenge", "TuneUp" + ";" + string.Empty + ";" +
                     string.Empty + ";" + string.Empty + ";" + string.Empty + ";" + string.Empty + ";" + string.Empty + ";" + string.Empty
                                                                        + ";" + string.Empty + ";" + string.Empty + ";" + string.Empty,
                 string.Empty, string.Empty, string.Empty);

                Cheats.Log("LOSS");
            }
        }
        PopupManager.Instance.CreatePopUpMessage("TuneUpPopup");
    }

    /// <summary>
    /// Restarts the battle in place. Analytics for the finished battle go first. RewardPlayer then
    /// commits its rewards and stats, supplies are charged for qualifying battles, and finally the
    /// screen is rewound and the battle controller resets the level.
    /// </summary>
    private void OnRestartSuccess()
    {
        if (MissionSettings.Instance.CurrentPlayerTank != null &&
                        MissionSettings.Instance.CurrentEnemyTank != null && PersistentGameData.Instance != null)
        {
            this.parameter0 = MissionSettings.Instance.CurrentBattleSettings.LadderType.ToString();
            this.parameter1 = (MissionSettings.Instance.CurrentBattleSettings.MissionNumber + 1).ToString();

            if ((GameResults.Instance != null) && (GameResults.Instance.Threat != null))
            {
                this.parameter2 = Localiser.Instance.GetString(GameResults.Instance.Threat.ToString());
            }

            this.parameter3 = MissionSettings.Instance.CurrentPlayerTank.MetaData.TankName;
            this.parameter4 = MissionSettings.Instance.CurrentEnemyTank.MetaData.TankName;
            this.parameter5 = MissionSettings.Instance.CurrentPlayerTank.Class.ToString();
            this.parameter6 = MissionSettings.Instance.CurrentEnemyTank.Class.ToString();
            this.parameter7 = "RetryBtn";
            this.parameter8 = PersistentGameData.Instance.IsVIP;
            this.parameter9 = string.Empty;
            this.parameter10 = SuppliesSystem.Instance.CurrentEnergy;
            this.parameter0 = this.parameter0 + "_" + this.parameter1;

            Debug.Log("Mission name:" + parameter0 + ",Difficulty:" + parameter1 + ",Threat:" + parameter2 + ",playerTankName:" + parameter3 + ",enemyyankname" + parameter4);
            Debug.Log(",PlayerRank:" + parameter5 + ",EnemyRank:" + parameter6 +
                ",VIP:" + parameter8 + ",Energy:" + parameter10);


            if (UnityEngine.Debug.isDebugBuild)
            {
                Debug.Log("#######OnRestartSuccess####### Event Triggered ##################");
            }
            if (GameResults.Instance.CurrentGameResult == GameResults.GameResult.Win)
            {
                Cheats.Log("VICTORY");
                //Notify
                RalletecMobileAnalyticsManager.getInstance().SendEvent("Mission_Won", this.parameter0 + ";" + string.Empty + ";" + this.parameter2 +
                    ";" + this.parameter3 + ";" + this.parameter4 + ";" + this.parameter5 + ";" + this.parameter6 + ";" + this.parameter7
                                                                    + ";" + this.parameter8 + ";" + this.parameter9 + ";" + this.parameter10,
                 string.Empty, string.Empty, string.Empty);

            }
            else if (GameResults.Instance.CurrentGameResult == GameResults.GameResult.Loss)
            {
                //Notify for level lost
                RalletecMobileAnalyticsManager.getInstance().SendEvent("Mission_Lost", this.parameter0 + ";" + string.Empty + ";" + this.parameter2 +
                    ";" + this.parameter3 + ";" + this.parameter4 + ";" + this.parameter5 + ";" + this.parameter6 + ";" + this.parameter7
                                                                    + ";" + this.parameter8 + ";" + this.parameter9 + ";" + this.parameter10,
                 string.Empty, string.Empty, string.Empty);

                Cheats.Log("LOSS");
            }
        }

        // Health values are scaled by 100 and rounded, so 0.456 remaining health logs 46.
        if (AnalyticsManager.Instance != null)
        {
            AnalyticsManager.Instance.LogEvent(new GAME_BattleRestarted()
            {
                PlayerLevel = PersistentGameData.Instance.PlayerLevel,
                PlayerTankName = MissionSettings.Instance.CurrentPlayerTank.MetaData.TankName,
                EnemyTankName = MissionSettings.Instance.CurrentEnemyTank.MetaData.TankName,
                PlayerTankHealth = Mathf.Round(GameResults.Instance.PlayerRemaingHealth * 100.0f),
                EnemyTankHealth = Mathf.Round(GameResults.Instance.EnemyRemaingHealth * 100.0f),
                MissionType = MissionSettings.Instance.CurrentBattleSettings.LadderType.ToString(),
                RestartType = "From Results",
            });
        }

        // Rewards from the finished battle are credited before the reset, so a retry keeps them.
        RewardPlayer(m_rewardsPageRoot.TotalCashReward, m_rewardsPageRoot.TotalGoldReward);

        // Only battles whose m_tutorial is -1 pay the supply cost, the same m_numberOfSupplies
        // amount that OnRetryClicked checked.
        if (m_hudConnector.BattleController.ActiveBattleSettings.m_tutorial == -1)
        {
            if (AnalyticsManager.Instance != null)
            {
                AnalyticsManager.Instance.LogEvent(new GAME_SuppliesUsed()
                {
                    PlayerLevel = PersistentGameData.Instance.PlayerLevel,
                    CurrentSupplies = SuppliesSystem.Instance.CurrentEnergy,
                    UsedFrom = "Results Screen",
                });
            }
            if (SuppliesSystem.Instance != null)
            {
                SuppliesSystem.Instance.DecrementEnergy(m_hudConnector.BattleController.ActiveBattleSettings.m_numberOfSupplies);
            }
        }
        ResetAnimations();
        // Cleared so that clicks no longer skip animations until StartScreen runs again.
        m_started = false;
        m_hudConnector.BattleController.ResetLevel();
    }

    /// <summary>
    /// Confirm handler for the not-enough-supplies restart popup. It credits the finished battle,
    /// quits it and loads the front end loader scene.
    /// </summary>
    private void GoToSuppliesPopup()
    {
        RewardPlayer(m_rewardsPageRoot.TotalCashReward, m_rewardsPageRoot.TotalGoldReward);

        m_hudConnector.BattleController.QuitBattle(true);
        Application.LoadLevel("01-FrontEndLoader");
    }

    /// <summary>
    /// Credits and quits the battle, then loads the front end with the journey manager told to
    /// enter at the store, with main menu and garage as the back history.
    /// </summary>
    private void GoToShop()
    {
        RewardPlayer(m_rewardsPageRoot.TotalCashReward, m_rewardsPageRoot.TotalGoldReward);

        m_hudConnector.BattleController.QuitBattle(false);
        WTFJourneyManager.Instance.OverrideEntryPoint = "Store";
        WTFJourneyManager.Instance.OverrideEntryHistory = new string[] { "MainMenu", "Garage" };
        Application.LoadLevel("01-FrontEndLoader");
    }

    /// <summary>
    /// Common exit to the front end. It credits rewards, records on GameResults whether the
    /// challenge turn was submitted, and loads the front end loader. Without a player profile it
    /// loads the MechanicsMenu scene instead and skips the navigation analytics.
    /// </summary>
    private void GotoFrontend()
    {
        RewardPlayer(m_rewardsPageRoot.TotalCashReward, m_rewardsPageRoot.TotalGoldReward);
        GameResults.Instance.SuccessfulChallengeSubmission = m_submitState == TurnSubmitState.SuccessfulSubmission;
        if (PlayerProfile.Instance == null)
        {
            Application.LoadLevel("MechanicsMenu");
            return;
        }

        if (PlayerProfile.Instance.TotalInAppPurchases > 0)
        {
            TimeSpan timeSinceLastIAP = System.DateTime.Now - PlayerProfile.Instance.TimeOfLastInAppPurchase;
            if (timeSinceLastIAP.TotalMinutes >= PlacementManager.Instance.Rules.m_iapTimeout2)
            {
            }
        }
        else
        {
        }

        if (AnalyticsManager.Instance != null)
        {
            AnalyticsManager.Instance.LogEvent(new UM_NextResults()
            {
                LadderID = MissionSettings.Instance.CurrentBattleSettings.LadderID,
                MissionID = MissionSettings.Instance.CurrentBattleSettings.MissionNumber,
            });
        }

        Application.LoadLevel("01-FrontEndLoader");
    }

    /// <summary>
    /// The Check methods ignore their JourneyItem argument and return integers read from persistent
    /// data. This one returns 1 when an affordable upgrade exists and 0 when none does.
    /// </summary>
    public int CheckHasUpgradeAvailable(JourneyItem item)
    {
        ShopItem upgradeAvailable = TankManager.Instance.GetCheapestAffordableUpgrade();
        if (upgradeAvailable != null)
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }

    public int CheckPlayerLevel(JourneyItem item)
    {
        return PersistentGameData.Instance.PlayerLevel;
    }

    public int CheckLossCount(JourneyItem item)
    {
        return PersistentGameData.Instance.TotalLosses;
    }

    public int CheckConsecutiveLosses(JourneyItem item)
    {
        // Losses in a row with the same tank this session; StartScreen maintains this count.
        return PersistentGameData.Instance.NumLossesWithTankInSession;
    }

    public int CheckUpgradeCriteriaCount(JourneyItem item)
    {
        return PersistentGameData.Instance.UpgradePartCriteriaMetCount;
    }

    /// <summary>
    /// Zeroes the counter that OnEnable raises on showings with an affordable upgrade, and always
    /// returns 0.
    /// </summary>
    public int ResetUpgradeCriteriaCount(JourneyItem item)
    {
        PersistentGameData.Instance.UpgradePartCriteriaMetCount = 0;
        return 0;
    }
    #endregion

    #region private functions

    /// <summary>
    /// Sets the retry button's enabled flag and its look together: white background and full alpha
    /// when enabled, gray background and 0.25 alpha when disabled. The label receives the icon's
    /// whole colour, RGB included, with that alpha. Afterwards the popup-check component, if
    /// present, is forced to update.
    /// </summary>
    private void EnableRetryBtn(bool enable)
    {
        // making explicit control overrides popup close feature
        NGUIButtonPopupCheck check = m_retryBtnDisable.GetComponent<NGUIButtonPopupCheck>();

        if (enable == true)
        {
            m_retryBtnDisable.Enabled = true;

            m_retryBackgroundImage.color = Color.white;
            Color c = m_retryBtnIcon.color;
            c.a = 1;
            m_retryBtnIcon.color = c;
            m_retryLabel.color = c;
        }
        else
        {
            m_retryBtnDisable.Enabled = false;

            m_retryBackgroundImage.color = Color.gray;
            Color c = m_retryBtnIcon.color;
            c.a = 0.25f;
            m_retryBtnIcon.color = c;
            m_retryLabel.color = c;
        }

        if (check != null)
        {
            check.ForceUpdate();
        }
    }

    /// <summary>
    /// Same scheme as EnableRetryBtn, except that the text keeps its own RGB and only its alpha
    /// changes.
    /// </summary>
    private void EnableTuneUpBtn(bool enable)
    {
        NGUIButtonPopupCheck check = m_tuneUpBtnDisable.GetComponent<NGUIButtonPopupCheck>();

        if (enable == true)
        {
            m_tuneUpBtnDisable.Enabled = true;

            m_tuneUpBackgroundImage.color = Color.white;
            Color c = m_tuneUpBtnIcon.color;
            c.a = 1;
            m_tuneUpBtnIcon.color = c;
            c = m_tuneUpBtnText.color;
            c.a = 1;
            m_tuneUpBtnText.color = c;
        }
        else
        {
            m_tuneUpBtnDisable.Enabled = false;

            m_tuneUpBackgroundImage.color = Color.gray;
            Color c = m_tuneUpBtnIcon.color;
            c.a = 0.25f;
            m_tuneUpBtnIcon.color = c;
            c = m_tuneUpBtnText.color;
            c.a = 0.25f;
            m_tuneUpBtnText.color = c;
        }

        if (check != null)
        {
            check.ForceUpdate();
        }
    }

    /// <summary>
    /// Commits the outcome of the finished battle to persistent data, and does nothing unless
    /// mission settings, results and persistent data all exist. It bumps the engagement count,
    /// streaks and per-tank stats, so each call for the same battle counts that battle again.
    /// </summary>
    private void RewardPlayer(int cash, int gold)
    {
        if (MissionSettings.Instance != null && GameResults.Instance != null && PersistentGameData.Instance != null)
        {
            BattleSettings settings = MissionSettings.Instance.CurrentBattleSettings;

            PersistentGameData.Instance.TotalEngagementsCompleted++;

            // update win/loss stats
            if (GameResults.Instance.CurrentGameResult == GameResults.GameResult.Win)
            {
                // Streaks exclude each other: a win zeroes the loss streak, and any non-win counts
                // as a loss and zeroes the win streak.
                PersistentGameData.Instance.TotalConsecutiveWins++;
                PersistentGameData.Instance.TotalConsecutiveLosses = 0;

                // place holder - effect not designed yet
                GameResults.Instance.IncrmentNumberOfKills(1);
            }
            else
            {
                PersistentGameData.Instance.TotalConsecutiveWins = 0;
                PersistentGameData.Instance.TotalConsecutiveLosses++;
            }

            // reward cash/gold
            if (cash > 0)
            {
                // Zero or negative amounts are skipped. Only gold grants log the free-gold event,
                // which reports the balance after the grant.
                PersistentGameData.Instance.AddCash(cash, true);
            }
            if (gold > 0)
            {
                PersistentGameData.Instance.AddGold(gold, 0);

                if (AnalyticsManager.Instance != null)
                {
                    AnalyticsManager.Instance.LogEvent(new MONE_PlayerReceivesFreeGold()
                    {
                        PlayerLevel = PersistentGameData.Instance.PlayerLevel,
                        GoldAfterGift = PersistentGameData.Instance.Gold,
                        TriggeredFrom = "Results Screen",
                    });
                }
            }

            if (ToolBar.Instance != null)
            {
                ToolBar.Instance.UpdateCashAndGoldLabels();
            }

            // set the mission as complete - special mission settings
            if (GameResults.Instance.CurrentGameResult == GameResults.GameResult.Win ||
                settings.LadderType == LadderData.LadderMissionType.DailyAssignment)
            {
                // A daily assignment is marked complete even when lost; other ladders are marked
                // complete only on a win.
                settings.SetMissionComplete();
                
                if (GameResults.Instance.CurrentGameResult == GameResults.GameResult.Win &&
                !string.IsNullOrEmpty(GameResults.Instance.CurrentMissionLadderId))
                {
                    // Convert.ToInt32 throws a FormatException if the ladder id is not numeric
                    // text; null and empty were excluded just above.
                    PersistentGameData.Instance.LastSuccessfulMissionLadderId = System.Convert.ToInt32(GameResults.Instance.CurrentMissionLadderId);
                    PersistentGameData.Instance.LastSuccessfulMissionNumber = GameResults.Instance.CurrentMissionNumber;
                }
            }

            // update per tank stats
            UpdateTankStats();
        }
    }

    /// <summary>
    /// Adds this battle to the current player tank's saved stats, leaving daily assignments out.
    /// Wins and defeats are split by result, the mission count always rises by one, perfect and
    /// good shots are added from the battle statistics, and distance is rounded before adding, so
    /// 12.5 becomes 12 under Unity's round-half-to-even.
    /// </summary>
    private void UpdateTankStats()
    {
        if (MissionSettings.Instance != null && GameResults.Instance != null && PersistentGameData.Instance != null)
        {
            BattleSettings settings = MissionSettings.Instance.CurrentBattleSettings;

            if (settings.LadderType != LadderData.LadderMissionType.DailyAssignment)
            {
                Tank myTank = MissionSettings.Instance.CurrentPlayerTank;
                TankStats tankStats = TankManager.Instance.GetTankStats(myTank);

                // update win/loss
                if (GameResults.Instance.CurrentGameResult == GameResults.GameResult.Win)
                {
                    tankStats.Wins++;
                }
                else
                {
                    tankStats.Defeats++;
                }

                // update mission attempt count
                tankStats.Missions++;

                // update perfects and goods
                tankStats.Perfect += BattleGameAB.Instance.Statistics.PlayerPerfects;
                tankStats.Good += BattleGameAB.Instance.Statistics.PlayerGoods;
                tankStats.Distance += Mathf.RoundToInt(BattleGameAB.Instance.Statistics.PlayerDistance);

                tankStats.Save();
            }
        }
    }

    /// <summary>
    /// Prepares the screen each time it is shown. It counts a battle since the last purchase for
    /// paying players, enters the pause state used by back-key handling, logs and clears the
    /// fast-forward flag, issues a new battle guid, and starts the sub-panels. It then sets both
    /// buttons and updates win and loss totals and the score leaderboard.
    /// </summary>
    private void StartScreen()
    {
        if(PlayerProfile.Instance != null && PlayerProfile.Instance.TotalInAppPurchases > 0)
        {
            PlayerProfile.Instance.BattlesSinceLastIAP++;
        }

        m_started = true;
        BackKeyEnums.setGameState(gameState.GameState_PAUSE);

        // Analytics - if used FF, record in analytics and reset bool
        if (AnalyticsManager.Instance != null && AnalyticsCarrier.HasUsedFastForward)
        {
            // The flag is cleared after logging, so the next results screen logs it only if
            // fast-forward is used again.
            AnalyticsManager.Instance.LogEvent(new GAME_SpedUpIntro());
            AnalyticsCarrier.HasUsedFastForward = false;
        }

        // Analytics - give battle a guid which will be used to track related the analytic events
        AnalyticsCarrier.GAME_BattleCompleted_Guid = System.Guid.NewGuid();

        m_statsPageRoot.StartScreen();
        m_rewardsPageRoot.StartScreen();
        if(m_resultsChallengeRoot != null)
        {
            // The challenge panel is given the TotalCashRewardWithoutVIP figure rather than the
            // full cash total.
            m_resultsChallengeRoot.StartScreen(m_rewardsPageRoot.TotalCashRewardWithoutVIP);
        }
        if(MissionSettings.Instance != null)
        {
            // Tune-up stays available except on daily assignments, and is off when there are no
            // mission settings.
            EnableTuneUpBtn(MissionSettings.Instance.CurrentBattleSettings.LadderType != LadderData.LadderMissionType.DailyAssignment);
        }
        else
        {
            EnableTuneUpBtn(false);
        }

        if (GameResults.Instance != null)
        {
            switch (GameResults.Instance.CurrentGameResult)
            {
                case GameResults.GameResult.Win:
                    // A win never allows a retry. A loss allows one only outside daily assignments
                    // and multiplayer challenges, and any other result leaves the button as it
                    // was.
                    EnableRetryBtn(false);
                    PersistentGameData.Instance.TotalWins++;
                    GameCenter.Instance.ReportScore(GameCenter.LeaderBoard.BattlesWon, PersistentGameData.Instance.TotalWins);

                    // reset session losses for metric
                    PersistentGameData.Instance.NumLossesWithTankInSession = 0;
                    break;

                case GameResults.GameResult.Loss:
                    EnableRetryBtn(MissionSettings.Instance.CurrentBattleSettings.LadderType != LadderData.LadderMissionType.DailyAssignment
                        && (MissionSettings.Instance.CurrentBattleSettings.LadderType
                        != LadderData.LadderMissionType.MultiplayerChallenge));
                    PersistentGameData.Instance.TotalLosses++;

                    // for metric
                    if (PersistentGameData.Instance.CurrentTankID != PersistentGameData.Instance.ChosenTankSessionLosses)
                    {
                        // ChosenTankSessionLosses holds the id of the tank the loss count belongs
                        // to. For example, two losses with tank 5 leave the count at 2. A loss
                        // with tank 7 then resets it to 0 and counts 1, and a win resets it to 0
                        // for any tank.
                        PersistentGameData.Instance.ChosenTankSessionLosses = PersistentGameData.Instance.CurrentTankID;
                        PersistentGameData.Instance.NumLossesWithTankInSession = 0;
                    }
                    PersistentGameData.Instance.NumLossesWithTankInSession++;

                    break;
            }

            // add to score
            int perfectMultiplier = 100;
            int goodMultiplier = 25;
            int enemyKillMultiplier = 500;
            // Adds 100 per perfect shot, 25 per good shot and 500 per kill, so 3 perfects, 4 goods
            // and 1 kill add 300 + 100 + 500 = 900. The kill that RewardPlayer adds later on a win
            // is not part of this sum.
            PersistentGameData.Instance.TotalScore += perfectMultiplier * GameResults.Instance.NumberOfPerfectShots +
                                                      goodMultiplier * GameResults.Instance.NumberOfGoodShots +
                                                      enemyKillMultiplier * GameResults.Instance.NumberOfEnemiesKilled;
            GameCenter.Instance.ReportScore(GameCenter.LeaderBoard.Score, PersistentGameData.Instance.TotalScore);
        }
    }

    private void GoToRewardsPage()
    {
        // Pages are one-based: ResetAnimations uses page 1, and this moves to page 2, the last of
        // the two pages set in Start.
        m_resultsSpringPanel.CurrentPage = 2;
    }

    private void EnableRewardsPage()
    {
        m_rewardsPageRoot.gameObject.SetActive(true);
    }

    private void EnableChallengePanel()
    {
        if (m_resultsChallengeRoot != null)
        {
            m_resultsChallengeRoot.gameObject.SetActive(true);
        }
    }
    #endregion

    #region private behaviours
    private void OnSkipPressed(GameObject button)
    {
        // blank
    }

    private void ResetAnimations()
    {
        // Rewinds every state of each skippable animation to time 0 without playing it, and clears
        // the skip flag so that the next click can skip again.
        m_resultsSpringPanel.CurrentPage = 1;
        m_resultsSpringPanel.SpringStrength = m_defaultSpringStrength;
        for (int i = 0; i < m_animationsToSkip.Length; ++i)
        {
            foreach (AnimationState anim in m_animationsToSkip[i])
            {
                anim.time = 0;
            }
        }
        m_hasSkippedAnimations = false;
    }

    private void SkipAnimations()
    {
        // Skipping is refused once it has been done and while the rewards panel's VIP spinner is
        // showing.
        if (m_hasSkippedAnimations || m_rewardsPageRoot.VIPSpinnerShowing)
        {
            return;
        }

        // Reveals the rewards and challenge panels that OnEnable hid.
        EnableRewardsPage();
        EnableChallengePanel();

        for (int i = 0; i < m_animationsToSkip.Length; ++i)
        {
            foreach (AnimationState anim in m_animationsToSkip[i])
            {
                // Setting time to the clip length and then playing leaves each clip on its last
                // frame.
                anim.time = anim.length;
            }
            m_animationsToSkip[i].Play();
        }

        // Uses a stronger spring than the cached default for the jump to the rewards page;
        // ResetAnimations restores the default.
        m_resultsSpringPanel.SpringStrength = 30.0f;
        GoToRewardsPage();

        //Stop the rolling sound when skipping
        m_rewardsPageRoot.OnSkip();
        m_hasSkippedAnimations = true;
    }

    /// <summary>
    /// Called every frame for challenge ladders. NotAttempted moves to AttemptingToSubmit, so the
    /// first send happens on the next frame. AttemptingToSubmit calls AttemptSubmission, which
    /// moves to AwaitingResponse or a final state before returning, so the send is not repeated
    /// each frame. The final states fall through and stay put.
    /// </summary>
    private void UpdateChallengeSubmission()
    {
        switch (m_submitState)
        {
            case TurnSubmitState.NotAttempted:
                Cheats.Log("Attempting to submit AttemptingToSubmit...");
                ChangeSubmissionState(TurnSubmitState.AttemptingToSubmit);
                break;
            case TurnSubmitState.AttemptingToSubmit:
                Cheats.Log("Attempting to submit challenge...");
                AttemptSubmission();
                break;
            case TurnSubmitState.AwaitingResponse:
                //do nothing, just wait
                break;
        }
    }

    /// <summary>
    /// Builds the challenge metadata and the shared results-screen parameters, then submits in one
    /// of three ways. It creates a new challenge against the challenged user, submits a turn on the
    /// active challenge, or, with neither, succeeds at once in the tutorial state. The network
    /// paths switch to AwaitingResponse before calling out, so Update does not resend while
    /// waiting.
    /// </summary>
    private void AttemptSubmission()
    {
        Debug.Log("AttemptSubmission");

        //build meta-data for challenge:
        int totalScore = m_resultsChallengeRoot.TotalScore;
        MultiplayerChallengeSelector.ChallengeMetaData metaData = new MultiplayerChallengeSelector.ChallengeMetaData();
        metaData.Enemies = MissionSettings.Instance.CurrentBattleSettings.Targets;
        metaData.ChallengerTank = PersistentGameData.Instance.CurrentTank;
        metaData.ChallengerTankTPI = TankManager.Instance.GetTankTPI(PersistentGameData.Instance.CurrentTank);

        BattleStatistics stats = m_statsPageRoot.Statistics;
        metaData.BattleTime = stats.BattleTime;
        metaData.PerfectShots = stats.PlayerPerfects;
        metaData.MissedShots = stats.PlayerMisses;
        metaData.DPS = Mathf.RoundToInt(stats.PlayerDamagePerSecond);
        metaData.SingleShotDamage = Mathf.RoundToInt(stats.PlayerHighestShotDamage);

        // Serialized once and reused for the turn in whichever branch runs.
        string serializedChallenge = MultiplayerChallengeSelector.SerializeChallenge(metaData);

        ChallengeResultsScreenParams resultsParams = ChallengeResultsScreenParams.Instance;
        resultsParams.LocalPlayer = MGS.Instance.User;
        resultsParams.LocalMetaData = metaData;
        resultsParams.LocalPlayerScore = totalScore;
        //if user has been challenged in a random battle
        if (MissionSettings.Instance.ChallengedUser != null)
        {
            Debug.Log("AttemptSubmission : MissionSettings.Instance.ChallengedUser != null ");

            //spontaneous challenge:
            ChallengeCreateRequest request = new ChallengeCreateRequest();
            // A one-turn, best-of challenge between the local and the challenged user, open for 24
            // hours, with the local player listed first.
            request.ChallengeScoringMode = ChallengeDTO.ScoringMode.BestOf;
            request.ChallengeTurnMode = ChallengeDTO.TurnMode.IGoYouGo;
            request.NumberOfTurns = 1;

            request.Participants = new List<int>();
            request.Participants.Add(MGS.Instance.User.Id); //local player

            request.Participants.Add(MissionSettings.Instance.ChallengedUser.Id); //remote player

            request.Duration = TimeSpan.FromHours(24);

            resultsParams.State = ChallengeResultsScreenParams.ResultState.InProgress;
            resultsParams.RemotePlayer = MissionSettings.Instance.ChallengedUser;

            ChangeSubmissionState(TurnSubmitState.AwaitingResponse);
            // Two calls chain: the challenge is created, and only on success is the turn submitted
            // to the new challenge's id. A create error goes through OnFailedSubmission and may
            // retry, while a turn error goes straight to FailedSubmission. Any other status leaves
            // the state at AwaitingResponse.
            MGS.Instance.Challenges.CreateChallange(request, result =>
            {
                Debug.Log("AttemptSubmission : MGS.Instance.Challenges.CreateChallange ");
                if (result.Status == Elvevik.MGS.MGSClient.MGSResultStatus.Success)
                {
                    ChallengeTurnDTO turn = new ChallengeTurnDTO()
                    {
                        Score = totalScore,
                        MetaData = serializedChallenge
                    };

                    MGS.Instance.Challenges.SubmitTurn(turn, result.Value.Id, turnResult =>
                    {
                        Debug.Log("AttemptSubmission : MGS.Instance.Challenges.SubmitTurn ");
                        if (turnResult.Status == Elvevik.MGS.MGSClient.MGSResultStatus.Success)
                        {
                            Debug.Log("AttemptSubmission : turnResult.Status == Elvevik.MGS.MGSClient.MGSResultStatus.Success ");
                            OnSuccessfulSubmission();
                        }
                        else if (turnResult.Status == Elvevik.MGS.MGSClient.MGSResultStatus.Error)
                        {
                            Debug.Log("AttemptSubmission : OnFailedSubmission() ");
                            ChangeSubmissionState(TurnSubmitState.FailedSubmission);
                        }
                    });

                    // Logged once the challenge exists, without waiting for the turn result.
                    // Defeats are targets minus rounds won, so 3 targets and 2 rounds won give 1.
                    if (AnalyticsManager.Instance != null)
                    {
                        AnalyticsManager.Instance.LogEvent(new UM_SendChallenge()
                        {
                            ChallengeID = (int)result.Value.Id,
                            Score = totalScore,
                            NumberOfDefeats = MissionSettings.Instance.CurrentBattleSettings.Targets.Length - stats.RoundsWon,
                            TankUsed = metaData.ChallengerTank.MetaData.TankName,
                            IsTunedUp = metaData.ChallengerTank.TuneUpIsActive,
                            TPI = metaData.ChallengerTankTPI,
                            BestTPI = TankManager.Instance.GetBestTPI(),
                        });
                    }
                }
                else if (result.Status == Elvevik.MGS.MGSClient.MGSResultStatus.Error)
                {
                    OnFailedSubmission();
                }
            });
        }
        //otherwise just responding to a defined challenge:
        else if (MissionSettings.Instance.ActiveChallenge != null)
        {
            Debug.Log("AttemptSubmission : MissionSettings.Instance.ActiveChallenge != null ");
            Debug.Log("Challenge_Result");

            ChallengeTurnDTO turn = new ChallengeTurnDTO()
            {
                Score = totalScore,
                MetaData = serializedChallenge
            };

            resultsParams.State = ChallengeResultsScreenParams.ResultState.Complete;
            // Takes the first participant whose id differs from the local user and reads their
            // first turn, so the opponent must already have submitted one. List.Find returns null
            // when no such participant exists.
            ChallengeParticipantDTO remotePlayer = MissionSettings.Instance.ActiveChallenge.Participants.Find(p => p.User.Id != MGS.Instance.User.Id);
            resultsParams.RemotePlayer = remotePlayer.User;
            resultsParams.RemoteMetaData = MultiplayerChallengeSelector.DeserializeChallenge(remotePlayer.Turns[0].MetaData);
            resultsParams.RemotePlayerScore = remotePlayer.Turns[0].Score;

            ChangeSubmissionState(TurnSubmitState.AwaitingResponse);
            MGS.Instance.Challenges.SubmitTurn(turn, MissionSettings.Instance.ActiveChallenge.Id, turnResult =>
            {
                if (turnResult.Status == Elvevik.MGS.MGSClient.MGSResultStatus.Success)
                {
                    // Only on success are the updated challenge and its result stored for the
                    // results screen.
                    resultsParams.RelatedChallenge = turnResult.Value;
                    resultsParams.Result = turnResult.Value.ResultState;
                    OnSuccessfulSubmission();
                }
                else if (turnResult.Status == Elvevik.MGS.MGSClient.MGSResultStatus.Error)
                {
                    OnFailedSubmission();
                }
            }
            );
        }
        else
        {
            Debug.Log("AttemptSubmission : else ");
            // With neither a challenged user nor an active challenge, nothing is sent and the
            // state goes straight to success.
            resultsParams.State = ChallengeResultsScreenParams.ResultState.Tutorial;
            OnSuccessfulSubmission();
        }
    }

    /// <summary>
    /// Each failure raises the counter. While the count is below m_maxSubmissionAttempts, the state
    /// returns to AttemptingToSubmit and Update resends on the next frame; otherwise it becomes
    /// FailedSubmission. With the default of 2, the first failure (1 &lt; 2) retries and the second
    /// (2 &lt; 2 is false) stops.
    /// </summary>
    private void OnFailedSubmission()
    {
        m_failedSubmissionAttempts++;
        if (m_failedSubmissionAttempts < m_maxSubmissionAttempts)
        {
            Cheats.Log("CHALLENGE: Submission Failed, but retrying");
            //try submitting the challenge response again:
            ChangeSubmissionState(TurnSubmitState.AttemptingToSubmit);
        }
        else
        {
            Cheats.Log("CHALLENGE: Submission Failed after " + m_maxSubmissionAttempts + " attempts");
            //we've tried enough, tell the user to try again in the UI:
            ChangeSubmissionState(TurnSubmitState.FailedSubmission);
        }
    }

    /// <summary>
    /// Final success state. ChangeSubmissionState moves on to the front end if the player is
    /// already waiting on the busy popup.
    /// </summary>
    private void OnSuccessfulSubmission()
    {
        Cheats.Log("CHALLENGE: Submission Successful");

        //nothing else to do, let the battle end here
        //just shut off the busy spinner and let the player move on
        ChangeSubmissionState(TurnSubmitState.SuccessfulSubmission);
    }

    /// <summary>
    /// Only ChangeSubmissionState assigns these. FailedSubmission and SuccessfulSubmission are
    /// final, and OnNextClicked treats all others as pending.
    /// </summary>
    private enum TurnSubmitState
    {
        NotAttempted = -1,
        AttemptingToSubmit = 0,
        AwaitingResponse,
        FailedSubmission,
        SuccessfulSubmission
    }

    /// <summary>
    /// Ignores a transition to the current state, so each state's side effects run once per entry.
    /// On entering a final state it acts only if the busy popup exists, meaning the player has
    /// already pressed Next. On failure it opens the failure popup, whose closing goes to the front
    /// end, and closes the busy popup. On success it closes the busy popup and leaves at once.
    /// Without the busy popup, OnNextClicked handles the final state when Next is pressed.
    /// </summary>
    private void ChangeSubmissionState(TurnSubmitState nextState)
    {
        if (nextState != m_submitState)
        {
            m_submitState = nextState;
            switch (m_submitState)
            {
                case TurnSubmitState.FailedSubmission:
                    if (m_submittingTurnPopup != null)
                    {
                        SimplePopup p = PopupManager.Instance.CreatePopUpMessage("Simple") as SimplePopup;
                        // Same failure popup as in OnNextClicked, with its closing leading to
                        // GotoFrontend.
                        p.Body = "id_cm_submission_failed";
                        p.OnClosed += GotoFrontend;
                        m_submittingTurnPopup.Close();
                    }
                    break;

                case TurnSubmitState.SuccessfulSubmission:
                    if (m_submittingTurnPopup != null)
                    {
                        m_submittingTurnPopup.Close();
                        // The exit follows the close directly, with no extra confirmation.
                        GotoFrontend();
                    }
                    break;
            }
        }
    }

    #endregion
}
