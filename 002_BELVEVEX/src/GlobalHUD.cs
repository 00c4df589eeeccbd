/*
 * Runs the battle HUD as a singleton that follows the battle controller. Awake picks and
 * instantiates the post-game panel (a challenge variant for MultiplayerChallenge ladders) and
 * subscribes to the controller's state-change, reset and tank-hit events. Each state change goes
 * through SetupHUD, which maps the state to a list of HudElement values; ShowHUDElements then
 * switches listed elements on and every other element off, and per-state extras follow. Update
 * enforces the pause while the pause popup exists, swaps the HUD around cutscenes, moves the aim
 * dial, expires shot feedback and turns the back key into a pause request. The pause popup's
 * resume, restart and quit events call back into this class; OnDestroy removes the controller
 * subscriptions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GlobalHUD : MonoBehaviour {
    /// <summary>
    /// Set in Awake and cleared in OnDestroy only while it still points at the object being
    /// destroyed, so an older HUD being destroyed cannot clear a newer one.
    /// </summary>
    private static GlobalHUD m_instance;

    /// <summary>
    /// The four intro panels are handed out by GetUIPanels and GetUIPanel under their matching
    /// anchor names.
    /// </summary>
    [SerializeField] private GameObject m_playerIntro;
    [SerializeField] private GameObject m_playerIntro_Tutorial;
    [SerializeField] private GameObject m_targetIntro;
    [SerializeField] private GameObject m_targetIntro_Tutorial;

    [SerializeField] private GameObject m_tutorialPanel;
    /// <summary>
    /// Hidden in Awake, and its OnFinished event stores the player's tank class; its TutorialPanel
    /// component is also used for the challenge-mode intro and victory messages.
    /// </summary>
    [SerializeField] private TankInfoPanel m_tankInfoPanel;

    [SerializeField] private Camera m_uiCamera;
    /// <summary>
    /// Supplies the BattleController bound in Awake and the BattleView used on quit, and is passed
    /// on to the instantiated post-game panel.
    /// </summary>
    [SerializeField] private BattleHUDConnector m_HUDConnector;

    /// <summary>
    /// Moved every Combat frame to the target tank's screen position, measured from the screen
    /// centre.
    /// </summary>
    [SerializeField] private Transform m_aimDialTransform;

    /// <summary>
    /// The lock overlay is switched on only when SetupHUD lists LockOverlay, which happens in the
    /// Locking state.
    /// </summary>
    [SerializeField] public GameObject m_lockOverlay;

    [SerializeField] private GameObject m_feedbackMiss;
    [SerializeField] private GameObject m_feedbackPoor;
    [SerializeField] private GameObject m_feedbackGood;
    [SerializeField] private GameObject m_feedbackPerfect;
    /// <summary>
    /// Indexed by the numeric HudResultsMessages value: slot 0 pairs with None, 1 with Victory and
    /// 2 with Defeat.
    /// </summary>
    [SerializeField] private GameObject[] m_resultsObjects;

    /// <summary>
    /// Seconds a shot-feedback message stays up before Update clears it.
    /// </summary>
    [SerializeField] private float m_feedbackMessageDuration = 1f;
    [SerializeField] private Banner[] m_playerBanners;
    [SerializeField] private Banner[] m_enemyBanners;

    [SerializeField] private GameObject m_pauseBtn;
    [SerializeField] private UICheckbox m_fastForwardBtn;
    /// <summary>
    /// Template prefab; Awake instantiates this one or the challenge template below, never both.
    /// </summary>
    [SerializeField] private PostGame m_postGameRoot;
    [SerializeField] private GameObject m_prepareNextRound;

    [SerializeField] private PostGame m_postGameChallengeRoot;
    /// <summary>
    /// The live copy parented under this HUD and shown or hidden through the PostGame element.
    /// </summary>
    private PostGame m_postGameInstance;

    // Set to true if you want to ignore calls to set feedback this frame
    // For keeping the miss transition up until the tank has sunk into the sand
    private bool m_ignoreFeedbackMessage = false;

    /// <summary>
    /// Countdown for the current feedback message. Starting at 0, the first Update subtracts
    /// deltaTime, reaches a negative value and clears feedback once; after that the timer stays
    /// negative and is not touched until SetFeedback restarts it.
    /// </summary>
    private float m_feedbackMessageTimer = 0f;
    /// <summary>
    /// Non-null exactly while a pause popup is open; Update uses it to keep the battle stopped.
    /// </summary>
    private PausePopup m_pausePopup;
    private BattleGameAB m_game;

    /// <summary>
    /// Last state received from the battle controller; SetupHUD() and the cutscene handling
    /// re-apply it.
    /// </summary>
    private Battle.BattleConstants.BattleState m_currentState;

    /// <summary>
    /// Static mirror of the state, written in OnBattleStateChanged and read by Update's back-key
    /// handling. It starts as Idle and keeps its last value after this HUD is destroyed.
    /// </summary>
    public static Battle.BattleConstants.BattleState m_IngameState = Battle.BattleConstants.BattleState.Idle;

    public static GlobalHUD Instance { get { return m_instance; } }

    public bool IgnoreFeedbackMessage {
        get { return m_ignoreFeedbackMessage; }
        set { m_ignoreFeedbackMessage = value; }
    }

    /// <summary>
    /// SetFeedback shows the matching object through a switch, so these values are not used as
    /// indices.
    /// </summary>
    public enum HudFeedbackMessages {
        None = 0,
        Miss = 1,
        Poor = 2,
        Good = 3,
        Perfect = 4
    }

    /// <summary>
    /// These numeric values are used as indices into m_resultsObjects by SetResults.
    /// </summary>
    public enum HudResultsMessages {
        None = 0,
        Victory = 1,
        Defeat = 2
    }

    /// <summary>
    /// ShowHUDElements walks every value of this enum. In this class only LockOverlay, HideText,
    /// PostGame and SetupNextTarget change anything; the other cases are empty.
    /// </summary>
    private enum HudElement {
        LockReticule = 0,
        LockBar = 1,
        CombatPlayerAimBar = 2,
        CombatPlayerReloadBar = 3,
        CombatPlayerArmour = 4,
        CombatEnemyReloadBar = 5,
        CombatEnemyArmour = 6,
        LockOverlay = 7,
        GlobalJoystick = 8,
        CombatOverlay = 9,
        GlobalJoystickButton = 10,
        HideText = 11,
        PostGame = 12,
        SetupNextTarget = 13,
        ChallengeModeVictor = 14,
    }

    /// <summary>
    /// Sent as the "Distance" parameter of the TargetLock sound when the LockingResult state
    /// starts.
    /// </summary>
    private float LastLockAmount { get; set; }

    /// <summary>
    /// Floors the controller's lock result to a whole percentage, for example 0.876 gives 87.
    /// </summary>
    private int LockResultAsPercentage {
        get {
            return Mathf.FloorToInt(m_game.LockResult * 100f);
        }
    }

    public bool IsPauseMenuShowing { get; private set; }
    /// <summary>
    /// Holds the last cutscene flag seen by Update, so the HUD is re-laid-out only when the flag
    /// changes.
    /// </summary>
    private bool m_paused;

    /// <summary>
    /// Boss is the "not yet loaded" marker. The getter reads prefs only while the cached value is
    /// Boss, so a stored Boss value causes a prefs read on every access.
    /// </summary>
    private Tank.TankClass m_lastTankClass = Tank.TankClass.Boss;

    /// <summary>
    /// Persisted under "last_tank_class". The setter updates the cache and prefs together, and the
    /// getter falls back to Boss when nothing is stored.
    /// </summary>
    private Tank.TankClass ClassOfLastTankUsed {
        get {
            if(m_lastTankClass == Tank.TankClass.Boss) {
                int cClass = SDDPrefs.GetInt("last_tank_class", (int)Tank.TankClass.Boss);
                m_lastTankClass = (Tank.TankClass)cClass;
            }
            return m_lastTankClass;
        }
        set {
            m_lastTankClass = value;
            SDDPrefs.SetInt("last_tank_class", (int)value);
        }
    }

    /// <summary>
    /// Sets the singleton before any other setup, hides the tank info panel, and binds to the
    /// controller last, because Start and Update rely on m_game being set.
    /// </summary>
    void Awake() {
        BackKeyEnums.m_IsJourney = false;
        m_instance = this;
        m_tankInfoPanel.gameObject.SetActive(false);
        m_tankInfoPanel.OnFinished += TankInfoFinished;

        // Uses the default post-game template when there is no MissionSettings or the ladder is
        // not MultiplayerChallenge.
        PostGame selectedPostGameRoot = m_postGameRoot;
        if(MissionSettings.Instance != null) {
            BattleSettings settings = MissionSettings.Instance.CurrentBattleSettings;
            if(settings.LadderType == LadderData.LadderMissionType.MultiplayerChallenge) {
                selectedPostGameRoot = m_postGameChallengeRoot;
            }
        }
        // Setting transform.parent keeps the world scale, so localScale is reset to one to fit the
        // HUD hierarchy.
        m_postGameInstance = Instantiate(selectedPostGameRoot) as PostGame;
        m_postGameInstance.gameObject.transform.parent = transform;
        m_postGameInstance.gameObject.transform.localScale = Vector3.one;
        m_postGameInstance.HUDConnector = m_HUDConnector;
        m_postGameInstance.UICamera = m_uiCamera;

        BindToBattleInterfaces();
    }

    /// <summary>
    /// ShowHUDElements with no arguments switches off the lock overlay, post-game panel and
    /// prepare-next-round object. HideText is not listed, so feedback is left alone. The pause
    /// button's messages are then sent to this HUD.
    /// </summary>
    public void Start() {
        ShowHUDElements();
        UIButtonMessage pauseBtnMsg = m_pauseBtn.GetComponent<UIButtonMessage>();
        if(pauseBtnMsg != null) {
            pauseBtnMsg.target = this.gameObject;
        }
        RGAEvent();
    }

    /// <summary>
    /// Builds and sends the battle-start analytics event. It reads MissionSettings,
    /// PersistentGameData, SuppliesSystem and Localiser directly, so those instances must exist
    /// when Start runs.
    /// </summary>
    private void RGAEvent() {
        Debug.Log(
             "-----------------------------------------------------------------------------------------------------"
            );
        string playerTankName = MissionSettings.Instance.CurrentPlayerTank.MetaData.TankName;
        string playerTankClass = MissionSettings.Instance.CurrentPlayerTank.Class.ToString();
        string enemyTankName = MissionSettings.Instance.CurrentEnemyTank.MetaData.TankName;
        string enemyTankClass = MissionSettings.Instance.CurrentEnemyTank.Class.ToString();
        string ladderType = MissionSettings.Instance.CurrentBattleSettings.LadderType.ToString();
        // The battle name is one-based: MissionNumber 0 becomes "1", and the ladder string becomes
        // "<LadderType>_1".
        string battleName = (MissionSettings.Instance.CurrentBattleSettings.MissionNumber + 1).ToString();
        string threatLevel = "unkown";
        string playerPoint = string.Empty;
        // The threat text is localised only when GameResults and its Threat exist; otherwise the
        // placeholder set above is sent.
        if(GameResults.Instance != null && GameResults.Instance.Threat != null) {
            threatLevel = Localiser.Instance.GetString(GameResults.Instance.Threat.ToString());
        }
        else {
            Debug.Log("bbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbb");
        }
        string isVip = PersistentGameData.Instance.IsVIP.ToString();
        string energyString = SuppliesSystem.Instance.CurrentEnergy.ToString();
        ladderType = ladderType + "_" + battleName;
        // The full human-readable summary is logged only in debug builds.
        if(Debug.isDebugBuild) {
            String contents = String.Format(
                    "MISSION_ENGAGE  ==> , BattelName : {0},  BattelNameStr : {1}, Threat : {2} ,playerTankName : {3},  EnemyTankName : {4},playerTankClass : {5},   EnemyTankClass : {6},    Vip : {7} , Energy : {8}",
                    ladderType, battleName, threatLevel, playerTankName, enemyTankName, playerTankClass, enemyTankClass,
                    isVip, energyString);
            Debug.Log(contents);
        }
        string ActionStr = "Mission_Engage";
        // In challenge mode the action name changes, the point fields take the slots used for VIP
        // and energy, and the energy string is cleared.
        if(RalletecMobileAnalyticsManager.ISChallengeMode == true) {
            ActionStr = "Challenge_Start";
            playerPoint = RalletecMobileAnalyticsManager.localPlayerPoint;
            isVip = RalletecMobileAnalyticsManager.RemontPlayerPoint;
            energyString = "";
        }
        else {
            ActionStr = "Mission_Engage";
        }
        // The payload is 11 semicolon-separated fields: ladder_battle, empty, threat, player tank,
        // enemy tank, player class, enemy class, player points, VIP or remote points, empty,
        // energy.
        RalletecMobileAnalyticsManager.getInstance().SendEvent(ActionStr, ladderType + ";" + "" + ";" + threatLevel + ";" +
                                                                       playerTankName + ";" + enemyTankName + ";" +
                                                                       playerTankClass + ";" + enemyTankClass + ";" +
                                                                       playerPoint + ";" + isVip + ";" + "" + ";" +
                                                                       energyString, "", "", "");
    }

    /// <summary>
    /// Every handler added here is removed again in OnDestroy.
    /// </summary>
    void BindToBattleInterfaces() {
        m_game = m_HUDConnector.BattleController;
        m_game.OnStateChange += OnBattleStateChanged;
        m_game.Reset += OnReset;
        m_game.OnTankHit += OnTankHit;
    }

    public void OnDestroy() {
        if(m_instance == this) {
            m_instance = null;
        }
        if(m_game != null) {
            m_game.OnStateChange -= OnBattleStateChanged;
            m_game.Reset -= OnReset;
            m_game.OnTankHit -= OnTankHit;
        }

        // Stops the targeting countdown sound so it does not continue after the HUD is destroyed.
        AudioManager.StopSound("TargetingCount");
    }

    /// <summary>
    /// Fills every player and enemy banner from the controller's active tanks. The active player
    /// tank is expected to be a PlayerTank, since its MetaData and tune-up flag are read right
    /// after the cast.
    /// </summary>
    private void SetupBanners() {
        string playerName = string.Empty;
        if(PersistentGameData.Instance != null) {
            // Without PersistentGameData, the localised default player name is shown instead.
            playerName = PersistentGameData.Instance.PlayerName;
        }
        else {
            playerName = Localiser.Instance.GetString("id_default_player");
        }

        PlayerTank playerTank = null;
        EnemyTank enemyTank = null;

        playerTank = m_HUDConnector.BattleController.ActivePlayerTank as PlayerTank;
        enemyTank = m_HUDConnector.BattleController.ActiveEnemyTank;

        string playerVehicleName = playerTank.MetaData.TankName;
        Tank.TankClass playerTankClass = playerTank.Class;
        // The sprite name and the text key both come from the lowercased class name: a class named
        // X gives the sprite "tank classes_x" and the key "id_class_x".
        string playerClassSpriteName = "tank classes_" + playerTankClass.ToString().ToLower();
        string playerClassText = Localiser.Instance.GetString("id_class_" + playerTankClass.ToString().ToLower());

        int playerTpi = 0;

        if(TankManager.Instance != null) {
            // The player's value stays 0 when there is no TankManager; otherwise it is computed
            // with the tank's current tune-up state.
            playerTpi = TankManager.Instance.GetTankTPI(playerTank, playerTank.TuneUpIsActive);
        }

        int playerTier = playerTank.Tier;

        foreach(var banner in m_playerBanners) {
            banner.Set(playerName, playerVehicleName, playerClassSpriteName, playerClassText, playerTier, playerTpi,
                       playerTank.TuneUpIsActive);
        }

        // In a MultiplayerChallenge ladder, the shown enemy name comes from the challenge selector
        // using a one-based index, so target index 0 asks for entry 1.
        string shownEnemyName = enemyTank.EnemyName;
        if(PersistentGameObject.Instance != null && MissionSettings.Instance != null &&
           MissionSettings.Instance.CurrentBattleSettings != null &&
           MissionSettings.Instance.CurrentBattleSettings.LadderType == LadderData.LadderMissionType.MultiplayerChallenge) {
            shownEnemyName =
                PersistentGameObject.Instance.ChallengeSelector.GetChallengeEnemyName(MissionSettings.Instance.CurrentTargetIndex + 1);
        }

        string enemyVehicleName = enemyTank.MetaData.TankName;
        Tank.TankClass enemyTankClass = enemyTank.Class;
        string enemyClassSpriteName = "tank classes_" + enemyTankClass.ToString().ToLower();
        string enemyClassText = Localiser.Instance.GetString("id_class_" + enemyTankClass.ToString().ToLower());

        // The enemy value is 0 without a TankManager. It is computed from the tank for daily
        // assignments, challenges, tutorials (m_tutorial not -1) and when there are no mission
        // settings; any other ladder uses the mission's fixed MissionTPI.
        int enemyTpi = 0;
        if(TankManager.Instance != null) {
            if(MissionSettings.Instance != null && MissionSettings.Instance.CurrentBattleSettings != null) {
                if(MissionSettings.Instance.CurrentBattleSettings.LadderType == LadderData.LadderMissionType.DailyAssignment ||
                   MissionSettings.Instance.CurrentBattleSettings.LadderType == LadderData.LadderMissionType.MultiplayerChallenge ||
                   MissionSettings.Instance.CurrentBattleSettings.m_tutorial != -1) {
                    enemyTpi = TankManager.Instance.GetTankTPI(enemyTank);
                }
                else {
                    enemyTpi = MissionSettings.Instance.CurrentBattleSettings.MissionTPI;
                }
            }
            else {
                enemyTpi = TankManager.Instance.GetTankTPI(enemyTank);
            }
        }

        int enemyTier = enemyTank.Tier;

        foreach(var banner in m_enemyBanners) {
            // Enemy banners always pass false for tune-up, so their tune-up animation root is
            // hidden.
            banner.Set(shownEnemyName, enemyVehicleName, enemyClassSpriteName, enemyClassText, enemyTier, enemyTpi, false);
        }
    }

    /// <summary>
    /// Rebuilds the banners on every controller reset. The tanks are read from the controller
    /// rather than from the arguments.
    /// </summary>
    public void OnReset(BattleSettings battleSettings, Tank playerSettings) {
        SetupBanners();
    }

    /// <summary>
    /// Stores the state and lets SetupHUD reset element visibility first; the per-state extras
    /// below depend on running after that reset.
    /// </summary>
    void OnBattleStateChanged(Battle.BattleConstants.BattleState nextState) {
        m_currentState = nextState;
        m_IngameState = m_currentState;
        SetupHUD();

        switch(m_currentState) {
            // PreLock brings back the pause and fast-forward buttons, which Locking and the end
            // states hide.
            case Battle.BattleConstants.BattleState.PreLock:
                m_pauseBtn.SetActive(true);
                m_fastForwardBtn.gameObject.SetActive(true);
                break;
            case Battle.BattleConstants.BattleState.Locking:
                m_fastForwardBtn.gameObject.SetActive(false);
                AudioManager.PlaySound("TargetingTone");
                break;
            // Clears the controller's lock-bar press and swaps the targeting tone for the lock
            // sound.
            case Battle.BattleConstants.BattleState.LockingResult:
                m_game.LockBarPressed = false;
                AudioManager.StopSound("TargetingTone");
                AudioManager.PlaySound("TargetLock");
                AudioManager.UpdateSound("TargetLock", "Distance", LastLockAmount);
                break;
            case Battle.BattleConstants.BattleState.Victory:
                m_pauseBtn.SetActive(false);
                // When the challenge-mode victory tutorial panel is shown, the normal Victory
                // result banner is skipped.
                if(ShowChallengeModeVictory()) 
                { 
                }
                else {
                    SetResults(HudResultsMessages.Victory);
                }
                break;
            case Battle.BattleConstants.BattleState.Defeat:
                SetResults(HudResultsMessages.Defeat);
                break;
            // SetupHUD's default branch has just hidden the post-game panel, so it is shown again
            // here; this also hides any challenge victory tutorial panel.
            case Battle.BattleConstants.BattleState.PostGame:
                m_pauseBtn.SetActive(false);
                HideChallengeModeVictory();
                ShowHUDElements(HudElement.PostGame);
                break;
            case Battle.BattleConstants.BattleState.SetupNextBattle:
                m_pauseBtn.SetActive(false);
                ShowHUDElements(HudElement.SetupNextTarget);
                break;
        }
    }

    /// <summary>
    /// Switches elements exclusively: every HudElement not passed is turned off. For example,
    /// ShowHUDElements(HudElement.PostGame) shows the post-game panel and hides the lock overlay
    /// and prepare-next-round object.
    /// </summary>
    void ShowHUDElements(params HudElement[] elements) {
        List<HudElement> e = new List<HudElement>(elements);
        foreach(HudElement element in Enum.GetValues(typeof(HudElement)) as HudElement[]) {
            bool show = e.Contains(element);
            switch(element) {
                case HudElement.LockReticule:
                    break;

                case HudElement.LockBar:
                    break;

                case HudElement.CombatPlayerAimBar:
                    break;

                case HudElement.CombatPlayerReloadBar:
                    break;

                case HudElement.CombatPlayerArmour:
                    break;

                case HudElement.CombatEnemyReloadBar:
                    break;

                case HudElement.CombatEnemyArmour:
                    break;

                case HudElement.LockOverlay:
                    if(m_lockOverlay != null) {
                        m_lockOverlay.SetActive(show);
                    }
                    break;

                case HudElement.GlobalJoystick:
                    break;

                case HudElement.CombatOverlay:
                    break;

                case HudElement.GlobalJoystickButton:
                    break;

                case HudElement.HideText:
                    // HideText only acts when it is listed: it clears feedback and results. When
                    // it is not listed, existing messages stay.
                    if(show) {
                        SetFeedback(HudFeedbackMessages.None);
                        SetResults(HudResultsMessages.None);
                    }
                    break;
                case HudElement.PostGame:
                    m_postGameInstance.gameObject.SetActive(show);
                    break;
                case HudElement.SetupNextTarget:
                    // Reads the controller's active battle settings on every call, including
                    // Start's empty call. Outside MultiplayerChallenge the prepare-next-round
                    // object is always hidden.
                    if(m_game.ActiveBattleSettings.LadderType == LadderData.LadderMissionType.MultiplayerChallenge) {
                        m_prepareNextRound.SetActive(show);
                    }
                    else {
                        m_prepareNextRound.SetActive(false);
                    }
                    break;
                case HudElement.ChallengeModeVictor:
                    break;
            }
        }
    }

    /// <summary>
    /// Re-applies the layout for the stored state, for example after a cutscene.
    /// </summary>
    public void SetupHUD() {
        SetupHUD(m_currentState);
    }

    /// <summary>
    /// Maps a battle state to the elements to show. Every state not listed (Idle, PreLock, Combat,
    /// PostGame, SetupNextBattle and any others) falls to HideText, which clears messages and hides
    /// everything else. Victory and Defeat leave out HideText, so their results stay visible.
    /// </summary>
    public void SetupHUD(Battle.BattleConstants.BattleState state) {
        switch(state) {
            case Battle.BattleConstants.BattleState.Locking:
                ShowHUDElements(HudElement.LockReticule, HudElement.LockBar, HudElement.LockOverlay);
                break;
            case Battle.BattleConstants.BattleState.LockingResult:
                ShowHUDElements();
                break;
            case Battle.BattleConstants.BattleState.PlayerDead:
                ShowHUDElements(HudElement.CombatEnemyReloadBar, HudElement.CombatPlayerArmour, HudElement.CombatEnemyArmour, HudElement.CombatPlayerAimBar, HudElement.CombatOverlay, HudElement.GlobalJoystick);
                break;
            case Battle.BattleConstants.BattleState.TargetDead:
                ShowHUDElements(HudElement.CombatEnemyReloadBar, HudElement.CombatPlayerArmour, HudElement.CombatEnemyArmour, HudElement.CombatPlayerAimBar, HudElement.CombatOverlay, HudElement.GlobalJoystick);
                break;
            case Battle.BattleConstants.BattleState.Victory:
                ShowHUDElements(HudElement.CombatPlayerArmour, HudElement.CombatEnemyArmour);
                break;
            case Battle.BattleConstants.BattleState.Defeat:
                ShowHUDElements(HudElement.CombatPlayerArmour, HudElement.CombatEnemyArmour);
                break;
            default:
                ShowHUDElements(HudElement.HideText);
                break;
        }
    }

    /// <summary>
    /// Per-frame HUD work: pause enforcement, cutscene swap, fast-forward sync, aim dial, feedback
    /// expiry and back-key handling.
    /// </summary>
    public void Update() {
        // While the popup exists, the stop and zero time scale are re-applied every frame,
        // overriding anything else that changes them.
        if (m_pausePopup != null) {
            IsPauseMenuShowing = true;
            m_game.IsStopped = true;
            Time.timeScale = 0;
        }

        // Entering a cutscene lays out the Idle state, which hides elements and clears messages;
        // leaving it restores the layout for the current state.
        if(m_paused != m_game.IsInCutscene) {
            if(m_game.IsInCutscene) {
                SetupHUD(Battle.BattleConstants.BattleState.Idle);
            }
            else {
                SetupHUD(m_currentState);
            }
            m_paused = m_game.IsInCutscene;
        }

        // The checkbox mirrors the controller's fast-forward flag only while the button is
        // visible.
        if(m_fastForwardBtn.gameObject.activeSelf) {
            m_fastForwardBtn.isChecked = m_game.IsFastForwarding;
        }

        switch(m_currentState) {
            case Battle.BattleConstants.BattleState.Locking:
                break;
            case Battle.BattleConstants.BattleState.LockingResult:
                break;
            case Battle.BattleConstants.BattleState.Combat:
                Vector2 pos = m_game.TargetTankUnit.ScreenPos;
                // Converts screen pixels to an offset from the screen centre with integer halving:
                // on a 1920x1080 screen, a target at (1200, 300) gives (240, -240, 0).
                Vector3 CrosshairPos = new Vector3(pos.x - Screen.width / 2, pos.y - Screen.height / 2, 0);

                if(m_aimDialTransform != null) {
                    m_aimDialTransform.localPosition = CrosshairPos;
                }

                break;
        }

        // While feedback is being ignored it is cleared every frame and the countdown does not
        // advance.
        if(m_ignoreFeedbackMessage) {
            SetFeedback(HudFeedbackMessages.None);
        }
        else if(m_feedbackMessageTimer >= 0) {
            m_feedbackMessageTimer -= Time.deltaTime;

            if(m_feedbackMessageTimer <= 0) {
                SetFeedback(HudFeedbackMessages.None);
            }
        }

        // Acts on a back press only in battle, outside MechanicsEnd, with the back key active and
        // the exit flag set. The flag is cleared after the pause request, so one press opens one
        // pause.
        if(BackKeyEnums.m_gameState == gameState.Battle && BackKeyEnums.m_menuState != menuState.MechanicsEnd && BackKeyEnums.m_activeBackKey && BackKeyEnums.m_exitBackKey) {
            switch(m_IngameState) {
                case Battle.BattleConstants.BattleState.Idle:
                case Battle.BattleConstants.BattleState.PlayerDead:
                case Battle.BattleConstants.BattleState.TargetDead:
                case Battle.BattleConstants.BattleState.Victory:
                case Battle.BattleConstants.BattleState.Defeat:
                case Battle.BattleConstants.BattleState.PostGame:
                case Battle.BattleConstants.BattleState.SetupNextBattle:
                    // In these states the back key opens the pause menu only if the pause button
                    // is currently visible; in every other state it always does.
                    if(m_pauseBtn.activeSelf) {
                        OnPausePressed(null);
                        BackKeyEnums.m_exitBackKey = false;
                    }
                    break;
                default:
                    OnPausePressed(null);
                    BackKeyEnums.m_exitBackKey = false;
                    break;
            }
        }
    }

    /// <summary>
    /// Moves the slider toward the target by at most 1 unit per second. For example, slider 0.8,
    /// health 0.3 and deltaTime 0.02 give a raw difference of -0.5, clamped to -0.02, so the slider
    /// becomes 0.78.
    /// </summary>
    void UpdateHealthSlider(float health, UISlider slider) {
        float diff = health - slider.sliderValue;
        float maxSpeed = 1 * Time.deltaTime;

        diff = Mathf.Clamp(diff, -maxSpeed, maxSpeed);

        slider.sliderValue += diff;
    }

    /// <summary>
    /// Only hits fired by the non-AI tank produce feedback, and each shot quality maps to the
    /// feedback message of the same name.
    /// </summary>
    void OnTankHit(Battle.TankHit hitDetails) {
        if(hitDetails.FiringTankUnit.IsAI == false) {
            switch(hitDetails.ShotDetails.Quality) {
                case Battle.BattleConstants.ShotQuality.Perfect:
                    SetFeedback(HudFeedbackMessages.Perfect);
                    break;
                case Battle.BattleConstants.ShotQuality.Good:
                    SetFeedback(HudFeedbackMessages.Good);
                    break;
                case Battle.BattleConstants.ShotQuality.Poor:
                    SetFeedback(HudFeedbackMessages.Poor);
                    break;
                case Battle.BattleConstants.ShotQuality.Miss:
                    SetFeedback(HudFeedbackMessages.Miss);
                    break;
            }
        }
    }

    /// <summary>
    /// Does nothing at all, not even touching the timer, unless all four feedback objects are
    /// assigned. The ignore flag turns any request into None.
    /// </summary>
    public void SetFeedback(HudFeedbackMessages msg) {
        if(m_feedbackMiss == null || m_feedbackPoor == null || m_feedbackGood == null || m_feedbackPerfect == null) {
            return;
        }

        if(m_ignoreFeedbackMessage) {
            msg = HudFeedbackMessages.None;
        }

        // All four objects are hidden first, so at most one message is visible after the switch.
        m_feedbackMiss.SetActive(false);
        m_feedbackPoor.SetActive(false);
        m_feedbackGood.SetActive(false);
        m_feedbackPerfect.SetActive(false);
        switch(msg) {
            case HudFeedbackMessages.None:
                break;
            case HudFeedbackMessages.Miss:
                m_feedbackMiss.SetActive(true);
                break;
            case HudFeedbackMessages.Poor:
                m_feedbackPoor.SetActive(true);
                break;
            case HudFeedbackMessages.Good:
                m_feedbackGood.SetActive(true);
                break;
            case HudFeedbackMessages.Perfect:
                m_feedbackPerfect.SetActive(true);
                break;
        }

        // Only a real message restarts the countdown; None leaves the timer as it is.
        if(msg != HudFeedbackMessages.None) {
            m_feedbackMessageTimer = m_feedbackMessageDuration;
        }
    }

    public void SetResults(HudResultsMessages msg) {
        if(m_resultsObjects == null) {
            return;
        }

        // Slot i is active only when i equals msg's numeric value and the tutorial system reports
        // a normal battle. Without a TutorialSystem, the battle counts as normal. Null slots are
        // skipped.
        for(int i = 0 ; i < m_resultsObjects.Length ; i++) {
            if(m_resultsObjects[i] != null) {
                bool isNormalBattle = TutorialSystem.Instance != null ? TutorialSystem.Instance.IsNormalBattle : true;
                m_resultsObjects[i].gameObject.SetActive((i == (int)msg) && isNormalBattle);
            }
        }
    }

    /// <summary>
    /// When the app is suspended and the pause button is visible, the pause menu opens so the
    /// battle does not run on after resuming.
    /// </summary>
    void OnApplicationPause(bool pauseStatus) {
        if(pauseStatus && m_pauseBtn.activeSelf) {
            OnPausePressed(null);
        }
    }

    /// <summary>
    /// Returns at once if a popup is already open, so repeated presses create no second popup. The
    /// battle and time scale are stopped before the popup is created.
    /// </summary>
    public void OnPausePressed(GameObject btn) {
        if(m_pausePopup != null) {
            return;
        }

        m_game.IsStopped = true;
        Time.timeScale = 0.0f;

        if(PopupManager.Instance != null) {
            if(m_pausePopup == null) {
                m_pausePopup = PopupManager.Instance.CreatePopUpMessage("PausePopup", true) as PausePopup;
            }
        }

        if(m_pausePopup != null) {
            IsPauseMenuShowing = true;
            // Connects the popup to the active battle settings and to the resume, restart and quit
            // handlers below, then hides the GlobalUI/HUD child under the popup camera.
            m_pausePopup.Settings = m_HUDConnector.BattleController.ActiveBattleSettings;

            m_pausePopup.OnResume += OnPausePopupClosed;
            m_pausePopup.OnRestart += OnRestart;
            m_pausePopup.OnQuit += OnQuit;

            //hide unwanted elements
            Camera uiCam = PopupManager.Instance.UICam;
            if(uiCam != null) {
                Transform hudTransform = uiCam.transform.FindChild("GlobalUI/HUD");
                hudTransform.gameObject.SetActive(false);
            }
        }
        else {
            // we do not have a rested popup yet, just force close battle
            Application.LoadLevel("MechanicsMenu");
        }

        //request a new ad pause_menu_ad horizontal
        if(!IsPauseMenuShowing) {
            PlacementManager.ContentRequest("pause_menu_ad");
        }
    }

    /// <summary>
    /// Resumes the battle at time scale 1 and shows the HUD child again. Clearing m_pausePopup
    /// stops Update from re-applying the pause.
    /// </summary>
    private void OnPausePopupClosed(PausePopup popup) {
        m_game.IsStopped = false;
        Time.timeScale = 1;

        //swap to Global UI just in case (for scene change)
        Camera uiCam = PopupManager.Instance.UICam;
        if(uiCam != null) {
            Transform hudTransform = uiCam.transform.FindChild("GlobalUI/HUD");
            hudTransform.gameObject.SetActive(true);
        }
        m_pausePopup = null;
        IsPauseMenuShowing = false;
    }

    /// <summary>
    /// Stops both targeting sounds so they do not carry into the reset battle.
    /// </summary>
    private void OnRestart(PausePopup popup) {
        AudioManager.StopSound("TargetingTone");
        AudioManager.StopSound("TargetLock");

        if(AnalyticsManager.Instance != null) {
            // Health values are sent as rounded percentages, for example 0.456 becomes 46.
            // MissionSettings, PersistentGameData and GameResults must exist whenever the
            // analytics manager does.
            AnalyticsManager.Instance.LogEvent<GAME_BattleRestarted>(new GAME_BattleRestarted {
                PlayerLevel = PersistentGameData.Instance.PlayerLevel,
                PlayerTankName = MissionSettings.Instance.CurrentPlayerTank.MetaData.TankName,
                EnemyTankName = MissionSettings.Instance.CurrentEnemyTank.MetaData.TankName,
                PlayerTankHealth = Mathf.Round(GameResults.Instance.PlayerRemaingHealth * 100f),
                EnemyTankHealth = Mathf.Round(GameResults.Instance.EnemyRemaingHealth * 100f),
                MissionType = MissionSettings.Instance.CurrentBattleSettings.LadderType.ToString(),
                RestartType = "From Pause"
            });
        }

        // Resetting the level also raises the controller's Reset event, which rebuilds the banners
        // through OnReset.
        m_HUDConnector.BattleController.ResetLevel();
    }

    private void OnQuit(PausePopup popup, bool goToShop) {
        // Tells the controller to quit first and then ends the view-side battle.
        m_HUDConnector.BattleController.QuitBattle(goToShop);
        m_HUDConnector.BattleView.EndBattle(true);
    }

    /// <summary>
    /// The four intro anchors map to their serialized panels; any other name is looked up in the
    /// scene, and that one-element array holds null when nothing matches.
    /// </summary>
    public GameObject[] GetUIPanels(string name) {
        switch(name) {
            case "Anchor_PlayerIntro":
                return new GameObject[] { m_playerIntro };
            case "Anchor_PlayerIntro_Tutorial":
                return new GameObject[] { m_playerIntro_Tutorial };
            case "Anchor_TargetIntro":
                return new GameObject[] { m_targetIntro };
            case "Anchor_TargetIntro_Tutorial":
                return new GameObject[] { m_targetIntro_Tutorial };
            default:
                return new GameObject[] { GameObject.Find(name) };
        }
    }

    /// <summary>
    /// Unlike GetUIPanels, this variant also decides which intro to use. The tank info panel is
    /// forced when the player's tank class differs from the class stored by TankInfoFinished, so it
    /// appears once after each class change.
    /// </summary>
    public GameObject GetUIPanel(string name) {
        Tank playerTank = m_HUDConnector.BattleController.ActivePlayerTank;
        bool forceShowInfoPanel = true;
        if(playerTank.Class != ClassOfLastTankUsed) {
            forceShowInfoPanel = true;
        }
        else {
            forceShowInfoPanel = false;
        }

        switch(name) {
            case "Anchor_PlayerIntro":
                // Challenge battles skip the tank info logic and always use the tutorial intro
                // anchor; the challenge intro text is shown only on the first target (index 0)
                // while the index is below TotalTargets.
                if(MissionSettings.Instance.CurrentBattleSettings.LadderType == LadderData.LadderMissionType.MultiplayerChallenge) {
                    if(MissionSettings.Instance.CurrentTargetIndex >= m_game.TotalTargets) {
                    }
                    else {
                        if(MissionSettings.Instance.CurrentTargetIndex == 0) {
                            ShowChallengeModeIntro();
                        }
                    }
                    return m_playerIntro_Tutorial;
                }
                // When the class changed, the tank info panel is shown with the tutorial intro;
                // otherwise the panel is hidden and the plain intro is returned.
                if(forceShowInfoPanel) {
                    ShowTankInfo(playerTank);
                    return m_playerIntro_Tutorial;
                }
                m_tankInfoPanel.gameObject.SetActive(false);
                return m_playerIntro;
            case "Anchor_PlayerIntro_Tutorial":
                m_tankInfoPanel.gameObject.SetActive(false);
                return m_playerIntro_Tutorial;
            case "Anchor_TargetIntro":
                return m_targetIntro;
            case "Anchor_TargetIntro_Tutorial":
                return m_targetIntro_Tutorial;
            case "TutorialPanel":
                return m_tutorialPanel;
            default:
                return GameObject.Find(name);
        }
    }

    /// <summary>
    /// Shows the pre-battle challenge text on the TutorialPanel attached to the tank info panel
    /// object, only for MultiplayerChallenge ladders and while the "challenge_mode" journey is
    /// live.
    /// </summary>
    public void ShowChallengeModeIntro() {
        if(MissionSettings.Instance.CurrentBattleSettings.LadderType == LadderData.LadderMissionType.MultiplayerChallenge) {
            if(JourneyManager.Instance.IsLive("challenge_mode")) {
                TutorialPanel tutorialPanel = m_tankInfoPanel.GetComponent<TutorialPanel>();
                if(tutorialPanel != null) {
                    tutorialPanel.gameObject.SetActive(true);
                    tutorialPanel.Show("id_cm_06_prebattle");
                    Utilities.RefreshPanels(tutorialPanel.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Hides the challenge intro panel under the same conditions as ShowChallengeModeIntro, and
    /// only if the panel is currently active.
    /// </summary>
    public void HideChallengeModeIntro() {
        if(MissionSettings.Instance.CurrentBattleSettings.LadderType == LadderData.LadderMissionType.MultiplayerChallenge) {
            if(JourneyManager.Instance.IsLive("challenge_mode")) {
                TutorialPanel tutorialPanel = m_tankInfoPanel.GetComponent<TutorialPanel>();
                if(tutorialPanel != null) {
                    if(tutorialPanel.gameObject.activeSelf) {
                        tutorialPanel.Hide();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns true only when the post-battle challenge text was actually shown; the Victory
    /// handler uses this to skip the normal result banner.
    /// </summary>
    public bool ShowChallengeModeVictory() {
        if(MissionSettings.Instance.CurrentBattleSettings.LadderType == LadderData.LadderMissionType.MultiplayerChallenge) {
            if(JourneyManager.Instance.IsLive("challenge_mode")) {
                TutorialPanel tutorialPanel = m_tankInfoPanel.GetComponent<TutorialPanel>();
                if(tutorialPanel != null) {
                    tutorialPanel.gameObject.SetActive(true);
                    tutorialPanel.Show("id_cm_07_postbattle");
                    Utilities.RefreshPanels(tutorialPanel.gameObject);
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Called on entering PostGame, and hides the panel only if it is active.
    /// </summary>
    public void HideChallengeModeVictory() {
        if(MissionSettings.Instance.CurrentBattleSettings.LadderType == LadderData.LadderMissionType.MultiplayerChallenge) {
            if(JourneyManager.Instance.IsLive("challenge_mode")) {
                TutorialPanel tutorialPanel = m_tankInfoPanel.GetComponent<TutorialPanel>();
                if(tutorialPanel != null) {
                    if(tutorialPanel.gameObject.activeSelf) {
                        tutorialPanel.Hide();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Activates the panel object before calling Show and then refreshes the panel layout. Nothing
    /// happens when no panel is assigned.
    /// </summary>
    public void ShowTankInfo(Tank playerTank) {
        if(m_tankInfoPanel != null) {
            m_tankInfoPanel.gameObject.SetActive(true);
            m_tankInfoPanel.Show(playerTank);
            Utilities.RefreshPanels(m_tankInfoPanel.gameObject);
        }
    }

    public void HideTankInfo() {
        if(m_tankInfoPanel != null && m_tankInfoPanel.gameObject.activeSelf) {
            m_tankInfoPanel.Hide();
        }
    }

    /// <summary>
    /// Runs when the tank info panel finishes: it stores the current class so the next intro with
    /// the same class skips the panel.
    /// </summary>
    private void TankInfoFinished() {
        Tank playerTank = m_HUDConnector.BattleController.ActivePlayerTank;
        ClassOfLastTankUsed = playerTank.Class;
        m_tankInfoPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Serializable so its label and sprite references can be set in the inspector. Set writes only
    /// to the references that are assigned.
    /// </summary>
    [Serializable]
    public class Banner {
        public UILabel NameLabel;
        public UILabel NameShadowLabel;
        public UILabel TankLabel;
        public UILabel TankShadowLabel;
        public UILabel ClassLabel;
        public UISprite ClassSprite;
        public UILabel TPILabel;
        public UISprite[] TierSprites;
        public UILabel TierLabel;
        public TPIAnimation TPIAnimations;

        /// <summary>
        /// The name goes through the localiser before display, because SetupBanners passes either a
        /// player name or a localised default name.
        /// </summary>
        public void Set(string name, string tankName, string classSpriteName, string classText, int tier, int tpi, bool tuneup) {
            if(NameLabel != null) {
                NameLabel.text = Localiser.Instance.GetString(name);
            }

            if(NameShadowLabel != null) {
                NameShadowLabel.text = Localiser.Instance.GetString(name);
            }

            if(TankLabel != null) {
                TankLabel.text = tankName;
            }

            if(TankShadowLabel != null) {
                TankShadowLabel.text = tankName;
            }

            if(ClassLabel != null) {
                ClassLabel.text = classText;
            }

            if(ClassSprite != null) {
                ClassSprite.spriteName = classSpriteName;
            }

            if(TPILabel != null) {
                TPILabel.text = tpi.ToString();
            }

            if(LadderManager.Instance != null) {
                // The tier is clamped to 0..MaxAvailableTier only when a LadderManager exists.
                // TierSprites has no null check, so it must be assigned; exactly the sprite at the
                // tier index is active.
                tier = Mathf.Clamp(tier, 0, LadderManager.Instance.MaxAvailableTier);
            }

            for(int i = 0 ; i < TierSprites.Length ; ++i) {
                TierSprites[i].gameObject.SetActive(i == tier);
            }

            if(TierLabel != null) {
                // The label shows the tier one-based, so tier 2 is shown as "C3".
                TierLabel.text = string.Format("C{0}", tier + 1);
            }

            // A tune-up shows the animation root and plays each animation in it; otherwise the
            // root is hidden.
            if(TPIAnimations != null && TPIAnimations.Root != null) {
                if(tuneup) {
                    TPIAnimations.Root.SetActive(true);
                    foreach(Animation anim in TPIAnimations.Animations) {
                        anim.Play();
                    }
                }
                else {
                    TPIAnimations.Root.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Groups the tune-up root object and the animations that Banner.Set plays when a tune-up
        /// is active.
        /// </summary>
        [Serializable]
        public class TPIAnimation {
            public GameObject Root;
            public Animation[] Animations;
        }
    }
}
