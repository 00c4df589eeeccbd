/*
 * Runs one battle scene as a per-frame state machine. ResetLevel prepares the settings and the
 * player tank and enters PreLock, Update advances through lock-on, combat and death states, and
 * ChangeState does each state's entry work before notifying OnStateChange listeners. Shots arrive
 * through TankFired and ShotHit, which read the firing unit's last shot details, compute damage
 * and update statistics and results. Touch events from BattleInput drive the lock bar, and EndGame
 * decides between results, scene loads and a tutorial restart once the battle is over.
 */
using Battle;
using System;
using UnityEngine;

public class BattleGameAB : BattleGameBase
{
    /// <summary>
    /// Serializable so the pair of indices can be edited in the inspector.
    /// </summary>
    [Serializable]
    public class LevelSetup
    {
        public int m_battleSettingsIndex;
        public int m_terrainSettingsIndex;
    }

    [SerializeField] private GameObject m_ViewStateObject;
    [SerializeField] private IM2_AimTarget m_aimingTarget;
    [SerializeField] private BattleStatistics m_statistics;
    [SerializeField] private JourneyBreadcrumb m_goToShopBreadcrumb;
	  [SerializeField] private float m_timeDelayBeforeCombat = 2.0f;           // to allow for UI sweeps and whatnot
    [SerializeField] private BattleInput m_input;
    /// <summary>
    /// Counts down the pause between entering LockingResult and moving to PreCombat; it is seeded
    /// from m_timeDelayBeforeCombat.
    /// </summary>
    private float m_lockAquiredTimer;
	  [SerializeField] private float m_timeBetweenRounds = 2.0f;
    private Timer m_AimingBonusRangeTimer = new Timer();
    private BattleView m_battleView;
    private BattleStateManager m_battleStateManager;

    private BattleMechanic m_playerTankUnit;
    private BattleMechanic m_targetTankUnit;
    /// <summary>
    /// Countdown before the next multiplayer-challenge round is loaded in SetupNextBattle; every
    /// ResetLevel refills it from m_timeBetweenRounds.
    /// </summary>
    private float m_nextRoundTimer;
    /// <summary>
    /// Set when LockingResult is entered; PlayerDead and TargetDead subtract it from the current
    /// time to report the battle duration.
    /// </summary>
    private DateTime TimeBattleStarted { get; set; }

    /// <summary>
    /// Invoked from ResetLevel with the settings and the prepared player tank, before the player
    /// unit is initialised.
    /// </summary>
    public Action<BattleSettings, Tank> Reset;
    public Action<BattleMechanic, BattleConstants.ShotDetails> OnShotFired;
    public Action<BattleConstants.BattleState> OnStateChange;
    public Action<Battle.TankHit> OnTankHit;
    /// <summary>
    /// Written only by ChangeState, which assigns it before running that state's entry code.
    /// </summary>
    private BattleConstants.BattleState m_battleState;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy only while it still points at this object, so
    /// destroying an older controller doesn't wipe a newer one.
    /// </summary>
    public static BattleGameAB Instance { get; private set; }


    public BattleSettings ActiveBattleSettings { get; set; }
    public Tank ActivePlayerTank { get; set; }
    public EnemyTank ActiveEnemyTank { get; set; }

    public GameObject View
    {
        get { return m_ViewStateObject; }
        set { m_ViewStateObject = value; }
    }

    public GameCenter GameCenterManager { get; set; }
    public PersistentGameData PersistantGameDataManager { get; set; }
    public GameResults GameResultsManager { get; set; }

    public BattleStatistics Statistics { get { return m_statistics; } }

    public int TotalTargets { get; private set; }
    public int CurrentTargetIndex { get; private set; }

    /// <summary>
    /// Copied into the player unit's LockOnResult when LockingResult is entered.
    /// </summary>
    public float LockResult { get; set; }
    /// <summary>
    /// Seconds left for lock-on; filled from the active tank on entering Locking and reduced by
    /// frame time in Update.
    /// </summary>
    public float LockTimer { get; set; }
    /// <summary>
    /// True between a touch down and a touch up that both arrive during Locking.
    /// </summary>
    public bool LockBarPressed { get; set; }
    public bool LockStarted { get; set; }

    public Transform AimTarget
	  {
		  get { return m_aimingTarget != null ? m_aimingTarget.transform : null; }
    }
    public bool IsTurretLockedOn { get; set; }

    public BattleConstants.BattleState State { get { return m_battleState; } }
    public bool IsInCutscene { get; set; }
    public bool IsStopped { get; set; }
    public bool IsFastForwarding { get; set; }
    /// <summary>
    /// Set by the UI fast-forward button and cleared at the end of every Update.
    /// </summary>
    private bool FastForwardButtonPressedThisFrame { get; set; }
    public bool IsDamageOff { get; set; }
    public bool IsTargetFiringOff { get; set; }
    public bool IsPlayerFiringOff { get; set; }
    public bool IsTutorial { get; set; }

    public BattleMechanic PlayerTankUnit
    {
        get { return m_playerTankUnit; }
    }

    public BattleMechanic TargetTankUnit
    {
        get { return m_targetTankUnit; }
    }
	
    public void Awake()
    {
        Instance = this;
        // Both unit fields are used without null checks throughout the class, so a
        // BattleMechanicSelector must be present in the scene.
        BattleMechanicSelector battleMechanicSelector = FindObjectOfType(typeof(BattleMechanicSelector)) as BattleMechanicSelector;
        if (battleMechanicSelector != null)
        {
            m_playerTankUnit = battleMechanicSelector.PlayerMechanic;
            m_targetTankUnit = battleMechanicSelector.TargetMechanic;
        }
        m_battleStateManager = this.GetComponent<BattleStateManager>();
        // These subscriptions are undone in OnDestroy, so the input component stops calling this
        // controller once it is gone.
        m_input.OnTouchDown += OnTouchDown;
        m_input.OnTouchUp += OnTouchUp;
        m_battleView = FindObjectOfType(typeof(BattleView)) as BattleView;
    }

    public void OnDestroy()
    {
        // Resets the mission's target index so that a later battle starts from its first target.
        MissionSettings.Instance.CurrentTargetIndex = 0;
        m_input.OnTouchDown -= OnTouchDown;
        m_input.OnTouchUp -= OnTouchUp;
        if (this == Instance)
        {
            Instance = null;
        }
    }


    // Use this for initialization
    public void Start()
    {
        BackKeyEnums.setGameState(gameState.BATTLE_INTRO);
        BackKeyEnums.m_menuState = menuState.NONE;
        ResetLevel();

        // battle was just played, set a flag
        if (WTFJourneyManager.Instance != null)
            WTFJourneyManager.Instance.BattleJustPlayed = true;
    }

    // this function can be called after the battle is over
    // in order to setup the next battle
    public void ResetLevel()
    {
        // Manager references are refreshed on every reset; GameResultsManager is null-checked
        // wherever it is used.
        GameCenterManager = GameCenter.Instance;
        PersistantGameDataManager = PersistentGameData.Instance;
        GameResultsManager = GameResults.Instance;

        FrontendManager.GamePlayed = true;

        // Reset loading screen hints:
        LoadingTips.LoadingHint = null;

        // Settings come from MissionSettings only when none are set, so later resets keep the same
        // settings object.
        if (ActiveBattleSettings == null)
        {
            ActiveBattleSettings = MissionSettings.Instance.CurrentBattleSettings;
        }

        // Refill the between-round delay so the next SetupNextBattle waits the full time again.
        m_nextRoundTimer = m_timeBetweenRounds;

        ActiveBattleSettings.SaveMissionDetails();

        if (GameResultsManager != null)
        {
            GameResultsManager.ResetResults();
            GameResultsManager.CashReward = ActiveBattleSettings.m_cashReward;
            GameResultsManager.GoldReward = ActiveBattleSettings.m_goldReward;
            GameResultsManager.CurrentMissionLadderId = ActiveBattleSettings.LadderID;
            GameResultsManager.CurrentMissionNumber = ActiveBattleSettings.MissionNumber;
        }

        // Number of opponents in this battle; the mission's target index runs from 0 to
        // TotalTargets - 1.
        TotalTargets = ActiveBattleSettings.Targets.Length;

        // Daily assignments and battles with player tank overrides skip this block, which leaves
        // ActivePlayerTank unchanged.
        if (PersistentGameData.Instance != null && ActiveBattleSettings.LadderType != LadderData.LadderMissionType.DailyAssignment)
        {
            if (ActiveBattleSettings.m_playerTankOverrides == null || ActiveBattleSettings.m_playerTankOverrides.Length == 0)
            {
              ActivePlayerTank = PersistentGameData.Instance.CurrentTank;
              // The tune-up and upgrades are applied to the clone, and the clone becomes the
              // active tank for this battle.
              PlayerTank playerTank = ActivePlayerTank.Clone() as PlayerTank;

              if (MissionSettings.Instance != null && PersistentGameData.Instance != null &&
                  PersistentGameData.Instance.TotalTuneUps() > 0)
              {
                // A tune-up is applied for every target while any remain but is spent only on the
                // last one: with 3 targets it is spent when the index is 2.
                if (MissionSettings.Instance.CurrentTargetIndex == TotalTargets - 1)
                  PersistentGameData.Instance.SpendTuneUp();

                playerTank.ApplyTuneUp();
                playerTank.TuneUpIsActive = true;
              }
              else
                playerTank.TuneUpIsActive = false;

              // Upgrades apply whether or not a tune-up is active; EndGame removes them again.
              playerTank.ApplyUpgrades();

              ActivePlayerTank = playerTank;
              MissionSettings.Instance.CurrentPlayerTank = playerTank;
            }
        }

        if (Reset != null)
        {
            Reset(ActiveBattleSettings, ActivePlayerTank);
        }

        // The player unit is initialised only after the Reset listeners have run.
        BattleView.Instance.PlayerTankObject.Tank = ActivePlayerTank;
        m_playerTankUnit.Initialise(BattleView.Instance.PlayerTankObject, false);

        // Entering PreLock initialises the target unit and reads ActiveEnemyTank, so that tank
        // must be set by now; both units are then put in their finished state until Combat starts
        // them.
        ChangeState(BattleConstants.BattleState.PreLock);
        m_playerTankUnit.FinishBattle();
        m_targetTankUnit.FinishBattle();
    }

    public void BeginBattle()
    {
        BackKeyEnums.setGameState(gameState.Battle);
        ChangeState(BattleConstants.BattleState.Locking);
    }

    /// <summary>
    /// The new state is stored before the switch, so anything reached from an entry case sees it,
    /// and OnStateChange fires only after that case's work is done.
    /// </summary>
    public void ChangeState(BattleConstants.BattleState state)
    {
      	Tank playerTank = ActivePlayerTank;
        m_battleState = state;

		switch (state)
        {
            case BattleConstants.BattleState.PreLock:
                m_targetTankUnit.Initialise(BattleView.Instance.EnemyTankObject, true);
                // The target's shot odds depend on the player's tank, so the player unit has to be
                // initialised first.
                m_targetTankUnit.AlterShotOdds(m_playerTankUnit.Tank);
                // The player tank tracks the enemy's health from the start, and TankHit keeps it
                // current after each hit on the target.
                playerTank.TargetHitPoints = ActiveEnemyTank.Health;

                // track enemies for end game stat tracking
                if (GameResultsManager != null)
                    GameResultsManager.AddTankEncounter(ActiveEnemyTank);

                break;

			case BattleConstants.BattleState.Locking:

                LockTimer = ActivePlayerTank.LockAimingTimerInSeconds;

				break;

			case BattleConstants.BattleState.LockingResult:
				m_lockAquiredTimer = m_timeDelayBeforeCombat;
				m_playerTankUnit.LockOnResult = LockResult;
                // The enemy always gets a full lock-on result, while the player's comes from their
                // own lock performance.
                m_targetTankUnit.LockOnResult = 1.0f;
                // Each target adds its share of the lock score: with 4 targets and a score of 0.8,
                // FocusAmount grows by 0.2.
                m_statistics.FocusAmount += m_aimingTarget.LockOnScore / TotalTargets;
				Cheats.Log("LOCK ON RESULT "+m_playerTankUnit.LockOnResult);

                // Start counting the battle time from the moment the lock on is accquired as the player can only start
                // playing after they have initiated the lock on.
                TimeBattleStarted = DateTime.Now;
				break;

			case BattleConstants.BattleState.Combat:
                m_statistics.StartBattleTimer();
                m_targetTankUnit.StartBattle();
                m_playerTankUnit.StartBattle();
			break;

            case BattleConstants.BattleState.PlayerDead:
                Cheats.Log("PLAYER DEAD");
                // The duration runs from lock-on until now; this call passes false, and the
                // target-death case passes true.
                if (GameResultsManager != null)
                    GameResultsManager.AddBattleDuration(DateTime.Now - TimeBattleStarted,false);
            break;

            case BattleConstants.BattleState.TargetDead:
                Cheats.Log("TARGET DEAD");
                if (GameResultsManager != null)
                    GameResultsManager.AddBattleDuration(DateTime.Now - TimeBattleStarted, true);
            break;

			case BattleConstants.BattleState.Victory:
			Cheats.Log("VICTORY");
                m_statistics.PrintStats();
			break;

			case BattleConstants.BattleState.Defeat:
			Cheats.Log("DEFEAT");
                m_statistics.PrintStats();
			break;

            // Entry does nothing here; Update does the reload work for this state.
            case BattleConstants.BattleState.SetupNextBattle:
            break;
        }

        if (OnStateChange != null)
        {
            OnStateChange(state);
        }
    }

    /// <summary>
    /// Steps the state machine once per frame while neither a cutscene nor a stop is active;
    /// otherwise both units are hidden and the state is frozen. The fast-forward and button flags
    /// are handled every frame either way.
    /// </summary>
    public void Update()
    {
        if (IsInCutscene == false && IsStopped == false)
        {
            m_playerTankUnit.gameObject.SetActive(true);
            m_targetTankUnit.gameObject.SetActive(true);

            switch (m_battleState)
            {
                case BattleConstants.BattleState.PreLock:
                    // PreLock lasts one running frame: statistics are reset only for the first
                    // target, so they add up over a multi-target battle, and then the lock phase
                    // begins.
                    if (MissionSettings.Instance.CurrentTargetIndex == 0)
                    {
                        m_statistics.Reset();
                    }
                    BeginBattle();
                    break;

                case BattleConstants.BattleState.Locking:

                    LockTimer -= Time.deltaTime;

                    // DEBUG
                    if (Input.GetKeyDown(KeyCode.Z))
                    {
                        // Z forces a perfect lock score; X forces a zero score and ends the lock
                        // window at once.
                        m_aimingTarget.LockOnScore = 1.0f;
                    }
                    else if (Input.GetKeyDown(KeyCode.X))
                    {
                        m_aimingTarget.LockOnScore = 0.0f;
                        LockTimer = 0;
                    }

                    // A lock made in time takes priority over the timer. On timeout, a tutorial
                    // that isn't a normal battle keeps the state in Locking until a lock is
                    // actually made.
                    if (m_aimingTarget.LockedOn)
                    {
                        ChangeState(BattleConstants.BattleState.LockingResult);
                    }
                    else if (LockTimer <= 0)
                    {
                        if (TutorialSystem.Instance == null || TutorialSystem.Instance.IsNormalBattle)
                            ChangeState(BattleConstants.BattleState.LockingResult);
                    }

                    break;

                case BattleConstants.BattleState.LockingResult:
                    // Wait m_timeDelayBeforeCombat seconds, 2 by default, before combat starts.
                    m_lockAquiredTimer -= Time.deltaTime;
                    if (m_lockAquiredTimer <= 0)
                    {
                        ChangeState(BattleConstants.BattleState.PreCombat);
                    }
                    break;

                case BattleConstants.BattleState.PreCombat:
                    // PreCombat lasts a single frame, so listeners still receive its state change
                    // before Combat.
                    ChangeState(BattleConstants.BattleState.Combat);
                    break;

                case BattleConstants.BattleState.Combat:
                    // CheckForDeaths ends the round itself through FinishBattle, so its return
                    // value isn't needed here.
                    CheckForDeaths();
                    break;

                case BattleConstants.BattleState.PlayerDead:
                    // Only multiplayer challenges move on after the player dies: with 3 targets,
                    // index 1 advances to 2, and index 2 leads to Defeat.
                    if (MissionSettings.Instance.CurrentTargetIndex < TotalTargets - 1 &&
                    ActiveBattleSettings.LadderType == LadderData.LadderMissionType.MultiplayerChallenge)
                    {
                        MissionSettings.Instance.CurrentTargetIndex = MissionSettings.Instance.CurrentTargetIndex + 1;
                        ChangeState(BattleConstants.BattleState.SetupNextBattle);
                    }
                    else
                    {
                        ChangeState(BattleConstants.BattleState.Defeat);
                    }
                    break;

                case BattleConstants.BattleState.TargetDead:
                    // RoundsWon counts every target destroyed; EndGame uses it to decide a
                    // multiplayer challenge result.
                    m_statistics.RoundsWon++;

                    // With 3 targets, index 0 or 1 advances to the next opponent; index 2 means
                    // all of them are beaten and the battle is won.
                    if (MissionSettings.Instance.CurrentTargetIndex < TotalTargets - 1)
                    {
                        MissionSettings.Instance.CurrentTargetIndex = MissionSettings.Instance.CurrentTargetIndex + 1;
                        ChangeState(BattleConstants.BattleState.SetupNextBattle);
                    }
                    else
                    {
                        ChangeState(BattleConstants.BattleState.Victory);
                    }
                    break;

                case BattleConstants.BattleState.Victory:
                    break;

                case BattleConstants.BattleState.Defeat:
                    break;

                case BattleConstants.BattleState.SetupNextBattle:

                    // Normal ladders load the next opponent at once, while multiplayer challenges
                    // first wait for m_nextRoundTimer. If no LevelLoader is found, the state stays
                    // here and the search repeats next frame.
                    if (ActiveBattleSettings.LadderType != LadderData.LadderMissionType.MultiplayerChallenge)
                    {
                      LevelLoader levelLoader = FindObjectOfType(typeof(LevelLoader)) as LevelLoader;
                      if (levelLoader != null)
                      {
                        levelLoader.SetupBattle();
                        ResetLevel();
                      }
                    }
                    else
                    {
                        m_nextRoundTimer -= Time.deltaTime;
                        if (m_nextRoundTimer <= 0)
                        {
                          LevelLoader levelLoader = FindObjectOfType(typeof(LevelLoader)) as LevelLoader;
                          if (levelLoader != null)
                          {
                            levelLoader.SetupBattle();
                            ResetLevel();
                          }
                        }

                    }
                break;
            }
        }
        else
        {
            m_playerTankUnit.gameObject.SetActive(false);
            m_targetTankUnit.gameObject.SetActive(false);
        }

        // A running PreLock frame has already switched to Locking above, so this branch only sees
        // PreLock while a cutscene holds the state machine; any touch, the UI button or the space
        // bar then turns fast-forward on.
        if (m_battleState == BattleConstants.BattleState.PreLock)
        {
            if (!IsStopped)
            {
                if (Input.touchCount > 0)
                {
                    IsFastForwarding = true;
                }
                else if (FastForwardButtonPressedThisFrame)
                {
                    IsFastForwarding = true;
                }
                else if (Input.GetKey(KeyCode.Space))
                {
                    IsFastForwarding = true;
                }
                else
                {
                    IsFastForwarding = false;
                }
            }
            else
            {
                IsFastForwarding = false;
            }
        }
        else
        {
            IsFastForwarding = false;
        }

        if (IsFastForwarding)
        {
            // The analytics flag is only ever set to true here and is never cleared.
            AnalyticsCarrier.HasUsedFastForward = IsFastForwarding;
        }

        // Per-frame button flags are cleared last, so everything above can still read them during
        // this frame.
        FastForwardButtonPressedThisFrame = false;
        ClearButtons();
    }

    /// <summary>
    /// The player is checked first, so if both units reach 0 health in the same frame the target is
    /// treated as the winner.
    /// </summary>
    public bool CheckForDeaths()
    {
        if (m_playerTankUnit.Health <= 0)
        {
            FinishBattle(m_targetTankUnit);
            return true;
        }
        if (m_targetTankUnit.Health <= 0)
        {
            FinishBattle(m_playerTankUnit);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Stops both units and the battle timer before the state change, then sends the matching event
    /// to the state manager if one is attached to this object.
    /// </summary>
    public void FinishBattle(BattleMechanic winner)
    {
        m_targetTankUnit.FinishBattle();
        m_playerTankUnit.FinishBattle();
        m_battleView.PlayerTankObject.EnableDefaultInterpolation();
        m_battleView.EnemyTankObject.EnableDefaultInterpolation();

        m_statistics.StopBattleTimer();

        if (winner == m_playerTankUnit)
        {
            ChangeState(BattleConstants.BattleState.TargetDead);

            if (m_battleStateManager != null)
            {
                m_battleStateManager.SendEvent("target_dead");
            }
        }
        else
        {
            ChangeState(BattleConstants.BattleState.PlayerDead);

            if (m_battleStateManager != null)
            {
                m_battleStateManager.SendEvent("player_dead");
            }
        }
    }

    public void OnTouchDown(Vector3 pos)
    {
        // Touches only count during Locking, and LockBarPressed follows the press and release.
        if (m_battleState == BattleConstants.BattleState.Locking)
        {
            AudioManager.PlaySound("LockButtonDown");
            LockBarPressed = true;
        }
    }

    public void OnTouchUp(Vector3 pos)
    {
        if (m_battleState == BattleConstants.BattleState.Locking)
        {
            AudioManager.PlaySound("LockButtonUp");
            LockBarPressed = false;
        }
    }

    public void FastForwardButtonPressed(GameObject src)
    {
        FastForwardButtonPressedThisFrame = true;
    }

    public void JoystickButtonPressed(GameObject src)
    {
        ButtonPressed = true;
        ButtonDown = true;
    }

    public void JoystickButtonReleased(GameObject src)
    {
        ButtonReleased = true;
        ButtonDown = false;
    }

    #region Tank Firing Functions

    /// <summary>
    /// Announces a shot as it is fired; damage isn't computed until ShotHit.
    /// </summary>
    public void TankFired(BattleMechanic firingTank)
    {
        BattleConstants.ShotDetails shotDetails = GetShotDetails(firingTank);
        if (OnShotFired != null)
        {
            OnShotFired(firingTank, shotDetails);
        }
    }

    public Battle.BattleConstants.ShotDetails GetShotDetails(BattleMechanic firingTank)
    {
        return firingTank.LastShotDetails;
    }

    /// <summary>
    /// Predicts whether the pending shots end the round, without changing any state.
    /// </summary>
    public bool WillThisShotKillTarget(float playerShotTimer, float enemyShotTimer)
    {
        bool playerWins;
        bool enemyWins;
        WillThisShotEndTheBattle(playerShotTimer, enemyShotTimer, out playerWins, out enemyWins);
        return playerWins;
    }

    public bool WillThisShotKillPlayer(float playerShotTimer, float enemyShotTimer)
    {
        bool playerWins;
        bool enemyWins;
        WillThisShotEndTheBattle(playerShotTimer, enemyShotTimer, out playerWins, out enemyWins);
        return enemyWins;
    }

    /// <summary>
    /// A timer above zero means that side's shot is pending, while 0 or less leaves the other side
    /// unharmed. If only one side would die the other wins; if both would die the smaller timer
    /// wins, so player 0.4 against enemy 0.7 gives a player win, and equal timers give no winner.
    /// </summary>
    public void WillThisShotEndTheBattle(float playerShotTimer, float enemyShotTimer, out bool playerWins, out bool enemyWins)
    {
        playerWins = false;
        enemyWins = false;

        bool playerWillDie = false;
        bool enemyWillDie = false;

        float knockback;

        if (playerShotTimer > 0)
        {
            // Damage the player's pending shot would deal to the target unit.
            float enemyShotDamage = CalculateShotDamage(m_targetTankUnit, out knockback);
            enemyWillDie = (m_targetTankUnit.Health - enemyShotDamage) <= 0;
        }
        if (enemyShotTimer > 0)
        {
            // Damage the enemy's pending shot would deal to the player unit.
            float playerShotDamage = CalculateShotDamage(m_playerTankUnit, out knockback);
            playerWillDie = (m_playerTankUnit.Health - playerShotDamage) <= 0;
        }

        // Either dies, so the other one wins
        if (enemyWillDie == false && playerWillDie == true)
        {
            playerWins = false;
            enemyWins = true;
        }
        else if (enemyWillDie == true && playerWillDie == false)
        {
            playerWins = true;
            enemyWins = false;
        }
        // Both will die, so the one who shoots first wins
        else if (enemyWillDie && playerWillDie)
        {
            playerWins = playerShotTimer < enemyShotTimer;
            enemyWins = enemyShotTimer < playerShotTimer;
        }
    }

    /// <summary>
    /// The firing side is whichever unit isn't hitTank. Knockback scales the hit tank's Power by
    /// the shot value and is still computed when IsDamageOff forces the damage to 0.
    /// </summary>
    public float CalculateShotDamage(BattleMechanic hitTank, out float knockback)
    {
        BattleMechanic firingTank = hitTank == m_playerTankUnit ? m_targetTankUnit : m_playerTankUnit;
        Battle.BattleConstants.ShotDetails shotDetails = GetShotDetails(firingTank);
        float shotStrength = firingTank.GetShotStrength(shotDetails);
        knockback = hitTank.Power * shotDetails.Value;
        return IsDamageOff ? 0.0f : hitTank.Tank.GetDamage(shotStrength);
    }

    public void ShotHit(BattleMechanic shootingTank)
    {
        if (shootingTank == m_playerTankUnit)
        {
            TankHit(m_targetTankUnit);
        }
        else
        {
            TankHit(m_playerTankUnit);
        }
    }

    /// <summary>
    /// Resolves a landed shot on hitTank from the other unit's last shot details and fills in their
    /// damage fields in place, so that same object reaches the statistics, the results and the
    /// OnTankHit listeners.
    /// </summary>
    public void TankHit(BattleMechanic hitTank)
    {
        BattleMechanic firingTank = hitTank == m_playerTankUnit ? m_targetTankUnit : m_playerTankUnit;
        Battle.BattleConstants.ShotDetails shotDetails = GetShotDetails(firingTank);
        Cheats.Log((hitTank == m_playerTankUnit ? "ENEMY " : "PLAYER ") + "FIRED SHOT " + shotDetails.Quality + " ,  " + shotDetails.Value);

        Battle.TankHit tankHit = new TankHit();
        tankHit.FiringTankUnit = firingTank;
        tankHit.HitTankUnit = hitTank;
        tankHit.ShotDetails = shotDetails;

        float damage = 0;
        // A miss skips damage entirely and is recorded below with 0 damage.
        if (shotDetails.Quality != Battle.BattleConstants.ShotQuality.Miss)
        {
            float knockback;
            damage = CalculateShotDamage(hitTank, out knockback);

            shotDetails.DamageDealt = damage;

            // Hit returns the damage actually taken, and the normalised value is based on it: 25
            // taken by a tank with 100 max health gives 0.25.
            shotDetails.ClampedDamageDealt = hitTank.Hit(knockback, damage);

            // the normalised damage
            shotDetails.DamageNormalized = shotDetails.ClampedDamageDealt / hitTank.MaxHealth;

            if (hitTank == m_playerTankUnit)
            {
                // increment total hits suffered stat
                if (GameResultsManager != null)
                    GameResultsManager.NumberOfHitsTaken++;
            }
            else if (hitTank == m_targetTankUnit)
			      {
				      // Keeps the player tank's copy of the enemy's health in step after each hit.
				      ActivePlayerTank.TargetHitPoints = hitTank.Health;

                // Record the shot detail
                if (GameResultsManager != null)
                    GameResultsManager.AddShotDetail(shotDetails);
            }
        }

        bool playerTankIsHit = hitTank == m_playerTankUnit;
        if (playerTankIsHit)
        {
            m_statistics.AddEnemyShot(shotDetails.Quality, damage);
        }
        else
        {
            // The last argument flags a shot that left the target at 0 health or below; TotalShots
            // counts only the player's shots.
            m_statistics.AddPlayerShot(shotDetails.Quality, damage, m_targetTankUnit.Health <= 0);
            ++m_statistics.TotalShots;
        }

        if (OnTankHit != null)
        {
            OnTankHit(tankHit);
        }
    }

    #endregion

    /// <summary>
    /// Does its main work only in Victory or Defeat, or when the player quits. Otherwise it removes
    /// upgrades, clears saved mission details, logs an error and returns true. The return value
    /// says whether the results screen should be shown.
    /// </summary>
    public bool EndGame(bool playerQuit)
    {
      bool showResults = true;

      // The upgrades added in ResetLevel are taken off the active tank before results are
      // recorded.
      if (ActivePlayerTank is PlayerTank)
        ((PlayerTank)ActivePlayerTank).RemoveUpgrades();

      BattleSettings.ClearSavedMissionDetails();

      // set whether the player has quit the game or not
      if (GameResultsManager != null)
        GameResultsManager.PlayerQuit = playerQuit;
      
        if (m_battleState == BattleConstants.BattleState.Victory ||
            m_battleState == BattleConstants.BattleState.Defeat ||
            playerQuit)
        {
            if (GameResultsManager != null)
            {
                // record the game results
                if (ActiveBattleSettings.LadderType == LadderData.LadderMissionType.MultiplayerChallenge)
                {
                    if (m_statistics.RoundsWon == 0)
                    {
                        GameResultsManager.CurrentGameResult = GameResults.GameResult.Loss;
                    }
                    else
                    {
                        GameResultsManager.CurrentGameResult = GameResults.GameResult.Win;
                    }
                }
                else if (m_battleState == BattleConstants.BattleState.Victory && playerQuit == false)
                {
                  if (ActiveBattleSettings.LadderType == LadderData.LadderMissionType.DailyAssignment)
                    PersistentGameData.Instance.AddDailyWon(ActiveBattleSettings.LadderID);

                  GameResultsManager.CurrentGameResult = GameResults.GameResult.Win;
                }
                else
                {
                    // For other ladders, a Defeat or any quit is recorded as a loss and raises the
                    // ladder's loss count.
                    GameResultsManager.CurrentGameResult = GameResults.GameResult.Loss;
                    PersistentGameData.Instance.AddLossCount(ActiveBattleSettings.LadderType);
                }

                // Remaining health as a fraction of max health: 30 of 120 gives 0.25.
                GameResultsManager.PlayerRemaingHealth = m_playerTankUnit.Health / m_playerTankUnit.MaxHealth;
				        GameResultsManager.EnemyRemaingHealth = m_targetTankUnit.Health / m_targetTankUnit.MaxHealth;
            }

            // Tutorial battles that aren't normal battles either restart in place, move to the
            // next battle in the same scene when the environment matches, or load another scene;
            // showResults stays true only when a scene is loaded.
            if (TutorialSystem.Instance != null && !TutorialSystem.Instance.IsNormalBattle && !playerQuit)
            {
                if (TutorialSystem.Instance.ResetBattle)
                {
                    ResetLevel();
                    showResults = false;
                }
                else if (TutorialSystem.Instance.LevelToLoad)
                {
                    LoadingTips.OverrideHint = "id_load_02";
                    if (ActiveBattleSettings.m_environment == MissionSettings.Instance.CurrentBattleSettings.m_environment)
                    {
                        ChangeState(BattleConstants.BattleState.SetupNextBattle);
                        showResults = false;
                    }
                    else
                        Application.LoadLevel("LoadingScene");
                }
                else
                    Application.LoadLevel("01-FrontEndLoader");
            }
            else
            {
                // Outside tutorials, a quit returns to the front end, as does a loss in a journey
                // that skips results; otherwise PostGame shows the results.
                LoadingTips.OverrideHint = string.Empty;

                WTFJourney currentJourney = JourneyManager.Instance != null ? JourneyManager.Instance.ActiveJourney as WTFJourney : null;

                if (playerQuit)
                {
                    if (ActiveBattleSettings.LadderType == LadderData.LadderMissionType.DailyAssignment)
                    {
                        ActiveBattleSettings.SetMissionComplete();
                    }
                    Application.LoadLevel("01-FrontEndLoader");
                }
                else if (GameResultsManager != null && GameResultsManager.CurrentGameResult == GameResults.GameResult.Loss &&
                    currentJourney != null && currentJourney.SkipResultsAfterBattleLoss)
                {
                    Application.LoadLevel("01-FrontEndLoader");
                }
                else
                    ChangeState(BattleConstants.BattleState.PostGame);
            }

            // Daily assignments release their selected tank whatever the outcome.
            if (ActiveBattleSettings.LadderType == LadderData.LadderMissionType.DailyAssignment)
            {
                MissionSettings.Instance.ResetSelectedDailyTank();
            }

            return showResults;
        }
        else
        {
          UnityEngine.Debug.LogError("BattleGame::EndGame(): function incorrectly called when not in game ended state");
          return showResults;
        }
    }

    /// <summary>
    /// Stops the lock-on sounds and, when asked, drops the shop breadcrumb with no journey.
    /// </summary>
    public void QuitBattle(bool goToShop)
    {
        AudioManager.StopSound("TargetLock");
        AudioManager.StopSound("TargetingTone");
        if (goToShop == true)
        {
            m_goToShopBreadcrumb.Drop((Journey)null);
        }
    }

    /// <summary>
    /// Adds inc to the integer stored under key and treats a missing key as 0: a stored 5 with inc
    /// 2 becomes 7.
    /// </summary>
    private void IncStat(string key, int inc)
    {
        int val = 0; 
        if (SDDPrefs.HasKey(key))
        {
            val = SDDPrefs.GetInt(key, 0);
        }
        SetStat(key, val+inc);
    }

    private void SetStat(string key, int val)
    {
        SDDPrefs.SetInt(key, val);
    }
}
