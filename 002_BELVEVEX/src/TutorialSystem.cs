/*
 * Drives a scripted tutorial on top of a battle. SetupTutorial picks a TutorialSetup, or destroys
 * the system when given -1 without ForceOn. After that, battle state events, player-tank events,
 * touches, timers and waypoint triggers move it between states through SetState. SetState looks up
 * the stage for the new state and applies its panel text, prompts, battle flags and a delayed
 * pause; with no matching stage it hides the panel and prompts and resumes play. Update keeps a
 * real-time clock that ignores Time.timeScale and handles each stage's touch or timer exit.
 * Pausing saves Time.timeScale and sets it to zero; resuming restores the saved value.
 */
using Battle;
using System;
using UnityEngine;
using System.Collections;

public class TutorialSystem : MonoBehaviour
{
    public enum State
    {
        None = -1,
        Start,
        Intro1,
        Intro2,
        PrepareToLock1,
        PrepareToLock2,
        Locking1,
        Locking2,
        LockingFinished,
        Reload1,
        Reload2,
        PreFire,
        Fire1,
        Fire2,
        Fire3,
        PostTripleFire,
        DamageIndicator,
        DestroyEnemy,
        FinalFire1,
        FinalFire2,
        FinalFireToEnd,
        EndWin,
        EndLose,
        Intro0
    }

    /// <summary>
    /// Stages list prompts by this type, and SetPrompts shows every Prompt entry whose type is
    /// listed, so several entries can share one type.
    /// </summary>
    public enum PromptType
    {
        FillLockMeter,
        ReloadGauge,
        FireHere,
        DamageIndicator,
        DestroyEnemy,
        TargetArrow,
        BonusCharge,
        DamageIndicator_v2,

        ReloadHint,
        StartInput,
        Phase1Hint,
        Phase1Input,
        Phase2Hint,
        Phase2Input,

        Total,
    }

    /// <summary>
    /// With OnInput a touch leaves the stage. With OnTimer the stage leaves when m_pauseTimer runs
    /// out, and also on a touch unless m_ignoreInput is set.
    /// </summary>
    public enum StateTransition
    {
        OnInput,
        OnTimer,
    }

    [Serializable]
    public class Prompt
    {
        public PromptType m_type;
        public GameObject m_prompt;

        /// <summary>
        /// For FillLockMeter entries Update casts this to LockBarUI, so such an entry needs a
        /// LockBarUI owner.
        /// </summary>
        public TutorialUIPrompt m_owner;

        // battle mechanics for which this prompt is never shown
        public BattleMechanicType[] m_excludeFor;

        /// <summary>
        /// Set by SetPrompts; UpdatePromptAnimations only moves prompts that have it set.
        /// </summary>
        public bool PrepareToShow { get; set; }

        #region Public API
        public void Show()
        {
            if (m_prompt != null)
            {
                m_prompt.SetActive(true);
            }
        }

        public void Hide()
        {
            if (m_prompt != null)
            {
                m_prompt.SetActive(false);
            }
        }
        #endregion
    }

    [Serializable]
    public class Info
    {
        public string m_line1ID = string.Empty;

        #region Properties
        public bool Visible
        {
            get { return !string.IsNullOrEmpty(m_line1ID); }
        }
        #endregion
    }

    [Serializable]
    public class TutorialStage
    {
        /// <summary>
        /// SetState uses the first stage in the array whose state equals the new state, so a later
        /// duplicate is never used.
        /// </summary>
        public State m_state = State.None;

        // Mechanic Prompts
        public bool m_mechanicPrompts = false;
        public bool m_mechanicTutorialMode = false;
        public bool m_mechanicDisablePoorShots = false;
        public float m_mechanicSpeed = 1f;

        // panel info
        public Info m_info;

        // Time effects
        public bool m_damageOff = false;
        public bool m_enemyCantFire = false;
        public bool m_playerCantFire = false;

        // What prompts should be displayed during this state
        public PromptType[] m_prompts = new PromptType[0];

        // Blocks the game for input
        public bool m_pause = false;
        /// <summary>
        /// Real seconds, measured with DeltaTime, that DelayPause waits before it applies m_pause.
        /// </summary>
        public float m_pauseDelay = 0f;
        public StateTransition m_transitionFromPause = StateTransition.OnInput;
        public float m_pauseTimer = 0f;
        public bool m_ignoreShotFeedbackMessages = false;
        public bool m_ignoreInput = false;
        /// <summary>
        /// State to enter when the stage exits by touch or timer; None only resumes play and keeps
        /// the stage current.
        /// </summary>
        public State m_stateAfterPause = State.None;

        // what battle to load when we continue, if any
        public BattleSettings m_nextMission;

        #region Properties
        public string name
        {
            get { return m_state.ToString(); }
        }
        #endregion
    }

    [Serializable]
    public class TutorialSetup
    {
        public int m_order;
        public string m_description = "none";
        public TutorialStage[] m_stages;
    }

    private static TutorialSystem m_instance;

    private State m_state = State.None;

    public static TutorialSystem Instance
    {
        get
        {
            return m_instance;
        }
        set
        {
            // A second non-null instance is logged and rejected, while assigning null always
            // clears the slot.
            if (m_instance != null && value != null)
            {
                Cheats.LogError("Only one instance of Tutorial System can be active");
            }
            else
            {
                m_instance = value;
            }
        }
    }

    /// <summary>
    /// Real seconds between the last two UpdateTime calls, independent of Time.timeScale.
    /// </summary>
    public static float DeltaTime
    {
        get { return Instance.m_deltaTime; }
    }

    // temp tutorial members
    private bool Setup { get; set; }
    /// <summary>
    /// Reset to 0 on the PreLock battle state and raised on each player shot; the counts 1 to 5
    /// pick the firing stages.
    /// </summary>
    private int ShotsFired { get; set; }
    private TutorialStage CurrentStage { get; set; }
    private TutorialSetup Tutorial { get; set; }

    [SerializeField]
    private TutorialSetup[] m_tutorials = new TutorialSetup[0];

    public TutorialSetup[] Tutorials { get { return m_tutorials; } set { m_tutorials = value; } }

    [SerializeField]
    private bool ForceOn = false;

    /// <summary>
    /// Read from PlayerPrefs in Awake (0 when the key is missing), then raised and saved again in
    /// Start.
    /// </summary>
    public int TUTORIAL_COUNTER = 1; //Belongs to Analytics

    private string TUTORIAL_COUNTER_KEY = "COUNT_KEY";

    // inspector assigned references
    [SerializeField]
    private BattleGameAB m_battleGame;
    [SerializeField]
    private BattleInput m_input;
    [SerializeField]
    private GlobalHUD m_hud;
    [SerializeField]
    private TutorialPanel m_tutorialPanel;

    [SerializeField]
    private Prompt[] m_prompts = new Prompt[0];
    [SerializeField]
    private TutorialUIPositionClamper[] m_positionClampers;

    // the current active tutorial
    [SerializeField]
    private int m_currentTutorial = 0;
    public int CurrentTutorial
    {
        get
        {
            return m_currentTutorial;
        }
        set
        {
            m_currentTutorial = value;
        }
    }

    /// <summary>
    /// SetState sets LevelToLoad when the stage names a next mission. On EndLose it sets
    /// ResetBattle and clears LevelToLoad.
    /// </summary>
    public bool LevelToLoad { get; set; }
    public bool ResetBattle { get; set; }
    public bool IsNormalBattle { get; set; }

    /// <summary>
    /// Reads the global BattleGameAB instance, not the inspector-assigned m_battleGame.
    /// </summary>
    public bool IsPaused
    {
        get
        {
            return BattleGameAB.Instance.IsStopped;
        }
    }


    private bool m_beingDestroyed = false;

    private float m_pauseTimer = 0.0f;

    public bool DebugUIEnabled;

    private KillCamera m_killCamera;

    /// <summary>
    /// Re-armed by every SetState so that Update hides the prompts once when the kill camera turns
    /// on.
    /// </summary>
    private bool m_checkKillCam = true;

    #region Properties
    private BattleStatistics Statistics
    {
        get
        {
            if (BattleGameAB.Instance != null)
            {
                return BattleGameAB.Instance.Statistics;
            }

            return null;
        }
    }
    #endregion

    #region MonoBehaviours
    void Awake()
    {
        // IsNormalBattle still holds its default here unless it was set earlier; SetupTutorial
        // hides the panel again for normal battles.
        if (m_tutorialPanel != null && !IsNormalBattle)
        {
            m_tutorialPanel.gameObject.SetActive(true);
        }

        if (m_battleGame != null)
        {
            m_battleGame.OnStateChange += HandleM_battleStateOnStateChange;
            m_battleGame.Reset += OnBattleReset;
        }

        Instance = this;

        // Starts the real-time clock, so the first UpdateTime measures from Awake.
        m_lastRealTimeSinceStartup = Time.realtimeSinceStartup;
        // Holds the scale to restore on resume; pausing saves the current scale before setting
        // zero.
        m_savedTimeScale = Time.timeScale;

        // Needs a main camera to exist; a missing KillCamera component just turns off the
        // kill-camera check in Update.
        m_killCamera = Camera.main.GetComponent<KillCamera>();

        TUTORIAL_COUNTER = PlayerPrefs.GetInt(TUTORIAL_COUNTER_KEY);
    }

    void Start()
    {
        m_battleGame.PlayerTankUnit.OnStateChange += OnPlayerStateChange;

        if (AnalyticsManager.Instance != null)
        {
            AnalyticsManager.Instance.LogEvent(new GAME_TutorialStateCompleted()
            {
                TutorialMission = m_currentTutorial,
                TutorialState = m_state.ToString()
            });
        }

        TUTORIAL_COUNTER++;
        // Reads Tutorial.m_description, so a tutorial must have been picked before Start runs.
        Debug.Log("--------------------------------------------------------Tester : Mission_Engage   Tutorial   " + TUTORIAL_COUNTER + " " + Tutorial.m_description);

        RalletecMobileAnalyticsManager.getInstance().SendEvent ("Mission_Engage", "Tutorial;" + TUTORIAL_COUNTER + ";" + Tutorial.m_description + ";" + ";" + ";" + ";" + ";" + ";" + ";" + ";" + "", "", "", "");
        
        PlayerPrefs.SetInt(TUTORIAL_COUNTER_KEY, TUTORIAL_COUNTER);

        m_mechanicTutorialUI = FindObjectOfType(typeof(MechanicTutorialUI)) as MechanicTutorialUI;
    }
    #endregion

    #region Public API
    /// <summary>
    /// Worked example: a tutorial of 1 with a non-default battle mechanic loads index 4. An index
    /// outside m_tutorials is logged and replaced by 0, which also covers -1 passed with ForceOn
    /// and the default mechanic.
    /// </summary>
    public void SetupTutorial(int tutorial, bool isNormalBattle)
    {
        if (!ForceOn && tutorial == -1)
        {
            DestroyTutorial();
        }
        else
        {
            if (BattleMechanic.MechanicType != default(BattleMechanicType))
            {
                // load a mechanic type tutorial
                tutorial += 3;
            }

            CurrentTutorial = tutorial;
            if (CurrentTutorial < 0 || CurrentTutorial >= m_tutorials.Length)
            {
                Cheats.LogError("You are trying to play a tutorial that doesn't exist, " + CurrentTutorial + " defaulting to 0");
                CurrentTutorial = 0;
            }
            Tutorial = m_tutorials[CurrentTutorial];

            // Assign the tutorial to our position clampers
            for (int i = 0; i < m_positionClampers.Length; ++i)
            {
                m_positionClampers[i].SetTutorial(CurrentTutorial);
            }

            SetPrompts();
        }

        // Set on both branches, but when the tutorial was destroyed Tutorial stays null, so
        // SetState still returns early.
        Setup = true;

        LevelToLoad = false;
        ResetBattle = false;
        IsNormalBattle = isNormalBattle;
        if (IsNormalBattle)
        {
            m_tutorialPanel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Clears the stage; the next Update sees no stage and a state other than Start, so it
    /// re-enters Start.
    /// </summary>
    public void OnBattleReset(BattleSettings battleSettings, Tank playerSettings)
    {
        CurrentStage = null;
        m_state = State.None;
    }

    public void SetState(State newState)
    {
        if (!Setup || Tutorial == null)
        {
            return;
        }

        // Refreshes the real-time step when it is still zero, for example when SetState runs
        // before the first Update.
        if (DeltaTime == 0)
        {
            UpdateTime();
        }

        m_state = newState;

        // Set our states on our clampers
        if (m_positionClampers != null)
        {
            for (int i = 0; i < m_positionClampers.Length; ++i)
            {
                m_positionClampers[i].SetTutorialState(newState);
            }
        }

        CurrentStage = null;
        for (int i = 0; i < Tutorial.m_stages.Length; i++)
        {
            if (Tutorial.m_stages[i].m_state == newState)
            {
                CurrentStage = Tutorial.m_stages[i];
                break;
            }
        }

        if (CurrentStage != null)
        {
            if (m_mechanicTutorialUI != null)
            {
                m_mechanicTutorialUI.EnableTutorial = CurrentStage.m_mechanicTutorialMode;
                m_mechanicTutorialUI.ShowPrompts = CurrentStage.m_mechanicPrompts;
                m_mechanicTutorialUI.DisablePoorShots = CurrentStage.m_mechanicDisablePoorShots;
                m_mechanicTutorialUI.SlowMoSpeed(CurrentStage.m_mechanicSpeed);
            }

            if (CurrentStage.m_nextMission != null)
            {
                MissionSettings.Instance.CurrentBattleSettings = CurrentStage.m_nextMission;
                LevelToLoad = true;
            }
            // Reset the battle on a loss
            if (newState == State.EndLose)
            {
                LevelToLoad = false;
                ResetBattle = true;
            }
            else
            {
                ResetBattle = false;
            }

            // An empty line ID makes the panel collapse instead of expanding.
            m_tutorialPanel.Show(CurrentStage.m_info.m_line1ID);
            SetPrompts(CurrentStage.m_prompts);

            // Each call restarts the delayed pause; an earlier one still pending is stopped.
            StopCoroutine("DelayPause");
            StartCoroutine("DelayPause");

            m_battleGame.IsDamageOff = CurrentStage.m_damageOff;
            m_battleGame.IsTargetFiringOff = CurrentStage.m_enemyCantFire;
            m_battleGame.IsPlayerFiringOff = CurrentStage.m_playerCantFire;

            m_hud.IgnoreFeedbackMessage = CurrentStage.m_ignoreShotFeedbackMessages;

            // Only OnTimer stages restart the countdown; other stages leave m_pauseTimer unread.
            if (CurrentStage.m_transitionFromPause == StateTransition.OnTimer)
            {
                m_pauseTimer = CurrentStage.m_pauseTimer;
            }
        }
        else
        {
            m_tutorialPanel.Hide();
            SetPrompts();

            if (!m_hud.IsPauseMenuShowing)
            {
                //Unpause game
                m_battleGame.IsStopped = false;
            }
            // Restores the saved scale only when paused, so calling this when not paused is a no-op.
            ResumeTimeScale();

            m_battleGame.IsDamageOff = false;
            m_battleGame.IsTargetFiringOff = false;
        }

        m_checkKillCam = true;
    }

    /// <summary>
    /// Waits m_pauseDelay real seconds, then pauses or resumes per the stage. Reads CurrentStage
    /// after waiting, which may by then be another stage; stops if it is null.
    /// </summary>
    IEnumerator DelayPause()
    {
        // The loop uses <=, so even a zero delay waits at least one frame. With a 0.5 s delay and
        // 0.1 s frames the pause is applied after about six frames.
        float timer = 0.0f;
        while (CurrentStage != null && timer <= CurrentStage.m_pauseDelay)
        {
            timer += DeltaTime;
            yield return false;
        }

        // The state can change during the wait and leave no stage, in which case the pause is not
        // applied.
        if (CurrentStage == null)
        {
            yield break;
        }

        m_battleGame.IsStopped = CurrentStage.m_pause;

        if (CurrentStage.m_pause)
        {
            PauseTimeScale();
        }
        else
        {
            ResumeTimeScale();
        }

        // The coroutine ends after this step; SetState starts a fresh one for each new stage.
        yield return true;
    }

    void UnPause()
    {
        // Play does not resume while the player's pause menu is open.
        if (!m_hud.IsPauseMenuShowing)
        {
            //Unpause game
            m_battleGame.IsStopped = false;
            ResumeTimeScale();
        }
    }

    private void PauseTimeScale()
    {
        // The guard keeps a second pause from overwriting the saved scale with 0.
        if (Time.timeScale != 0.0f)
        {
            m_savedTimeScale = Time.timeScale;
            Time.timeScale = 0.0f;
        }
    }

    private void ResumeTimeScale()
    {
        if (Time.timeScale == 0.0f)
        {
            Time.timeScale = m_savedTimeScale;
        }
    }

    void OnDestroy()
    {
        if (m_battleGame != null)
        {
            m_battleGame.OnStateChange -= HandleM_battleStateOnStateChange;
            m_battleGame.Reset -= OnBattleReset;
        }

        Instance = null;
    }
    #endregion

    #region Internal
    /// <summary>
    /// Prompt entries stay in the array after their objects are destroyed, and later Show or Hide
    /// calls on them do nothing because the objects compare as null.
    /// </summary>
    void DestroyTutorial()
    {
        // Set to true before we destroy ourself to prevent any state changes
        m_beingDestroyed = true;

        // destroy our prompts
        for (int i = 0; i < m_prompts.Length; i++)
        {
            Destroy(m_prompts[i].m_prompt);
        }

        // Destroy our panel parent
        if (m_tutorialPanel != null)
        {
            Destroy(m_tutorialPanel.gameObject);
        }

        // Set our clampers to Off
        if (m_positionClampers != null)
        {
            for (int i = 0; i < m_positionClampers.Length; ++i)
            {
                // Passing -1 turns the clampers off.
                m_positionClampers[i].SetTutorial(-1);
            }
        }

        // Destroy our tutorial system last
        Destroy(gameObject);
    }

    /// <summary>
    /// Maps battle states to tutorial states and is ignored once destruction has begun. The
    /// PlayerDead and TargetDead states, and any state not listed, change nothing.
    /// </summary>
    void HandleM_battleStateOnStateChange(BattleConstants.BattleState nextState)
    {
        if (m_beingDestroyed)
        {
            return;
        }

        switch (nextState)
        {
            case BattleConstants.BattleState.Idle:
                SetState(State.None);
                break;
            
            case BattleConstants.BattleState.PreLock:
                ShotsFired = 0;
                break;
            
            case BattleConstants.BattleState.Locking:
                SetState(State.Locking1);
                break;
            
            case BattleConstants.BattleState.LockingResult:
                SetState(State.LockingFinished);
                break;
            
            // ShotsFired was reset at PreLock, so Reload1 is entered only before the first shot of
            // that lock round.
            case BattleConstants.BattleState.PreCombat:
                // this will set it to Reload1 when the battle starts, hence not aiming or shooting
                if (ShotsFired == 0)
                {
                    SetState(State.Reload1);
                }
                break;
            
            case BattleConstants.BattleState.PlayerDead:
            case BattleConstants.BattleState.TargetDead:
                break;
            
            case BattleConstants.BattleState.Defeat:
                {
                    SetState(State.EndLose);
                    
                    // Uses the default location value to tell an end-of-battle log apart from the
                    // Pause location logged in OnApplicationPause.
                    LogShotStats(default(GAME_TutorialShotRate.EventLocation));
                }
                break;
            
            case BattleConstants.BattleState.Victory:
                {
                    SetState(State.EndWin);

                    LogShotStats(default(GAME_TutorialShotRate.EventLocation));
                }
                break;
        }
    }

    void OnPlayerStateChange(TankState state)
    {
        switch (state)
        {
            case TankState.Reloading:
                break;
            case TankState.PreAiming:
                break;
            // Fire1 starts only before any shot, and only when there is no reload bar or the bar
            // is full.
            case TankState.Aiming:
                // Reload based prompts first
                BattleReloadBar reloadBar = m_battleGame.PlayerTankUnit.GetComponent<BattleReloadBar>();
                if (ShotsFired == 0)
                {
                    if (reloadBar == null || reloadBar.ReloadPosition == 1.0f)
                    {
                        SetState(State.Fire1);
                    }
                }
                break;
            case TankState.ShotFired:
                // Each count matches exactly one branch, so one shot triggers a single SetState: 1
                // gives Fire2, 2 gives Fire3, 3 gives PostTripleFire, 4 gives FinalFire2, and 5 or
                // more gives FinalFireToEnd.
                ShotsFired++;
                if (ShotsFired == 1)
                {
                    SetState(State.Fire2);
                }
                if (ShotsFired == 2)
                {
                    SetState(State.Fire3);
                }
                if (ShotsFired == 3)
                {
                    SetState(State.PostTripleFire);
                }
                if (ShotsFired == 4)
                {
                    SetState(State.FinalFire2);
                }
                if (ShotsFired >= 5)
                {
                    SetState(State.FinalFireToEnd);
                }
                break;
        }
    }
    #endregion

    #region Tutorial Logic
    void Update()
    {
        UpdateTime();
        UpdatePromptAnimations();

        if (CurrentStage != null)
        {
            // change the state when in a tutorial state and the screen receives a touch
            if (m_input.TouchDownThisFrame)
            {
                // && binds tighter than ||, so OnInput stages always react to a touch, and
                // m_ignoreInput only blocks touches on OnTimer stages.
                if (CurrentStage.m_transitionFromPause == StateTransition.OnInput || CurrentStage.m_transitionFromPause == StateTransition.OnTimer && !CurrentStage.m_ignoreInput)
                {
                    if (CurrentStage.m_stateAfterPause == State.None)
                    {
                        // and this refreshes the screen to the way the game should look without the tutorialsystem...
                        UnPause();
                    }
                    else
                    {
                        SetState(CurrentStage.m_stateAfterPause);
                    }
                }
            }

            if (CurrentStage.m_transitionFromPause == StateTransition.OnTimer)
            {
                // When the stage has no follow-up state it stays current, so once the timer
                // reaches zero UnPause runs again every frame.
                m_pauseTimer -= DeltaTime;
                if (m_pauseTimer <= 0.0f)
                {
                    if (CurrentStage.m_stateAfterPause == State.None)
                    {
                        UnPause();
                    }
                    else
                    {
                        SetState(CurrentStage.m_stateAfterPause);
                    }
                }
            }
        }
        // otherwise fall back to the start state
        else if (m_state != TutorialSystem.State.Start)
        {
            // SetState stores Start before it looks for a stage, so even without a Start stage
            // this fallback is not repeated once setup is done.
            SetState(TutorialSystem.State.Start);
        }

        int i;
        switch (m_state)
        {
            // Moves on to Locking2 once any FillLockMeter prompt's lock bar shows quality above
            // zero. The inner break only leaves the prompt loop.
            case TutorialSystem.State.Locking1:
                for (i = 0; i < m_prompts.Length; i++)
                {
                    if (m_prompts[i].m_type == PromptType.FillLockMeter)
                    {
                        if (((LockBarUI)m_prompts[i].m_owner).LockQuality > 0)
                        {
                            SetState(TutorialSystem.State.Locking2);
                            break;
                        }
                    }
                }
                break;
        }

        // Hides every prompt once when the kill camera is enabled.
        if (m_killCamera != null && m_killCamera.enabled && m_checkKillCam)
        {
            SetPrompts();
            m_checkKillCam = false;
        }
    }

    float m_lastRealTimeSinceStartup;
    float m_deltaTime;
    /// <summary>
    /// Scale to restore on resume. PauseTimeScale updates it before setting zero, and it starts as
    /// the scale seen in Awake.
    /// </summary>
    float m_savedTimeScale;
    void UpdateTime()
    {
        //calculate delta time, as we can use negative time scaling we might get masssive delta time values on the following frame, so work them out manually.
        m_deltaTime = Time.realtimeSinceStartup - m_lastRealTimeSinceStartup;
        m_lastRealTimeSinceStartup = Time.realtimeSinceStartup;
    }

    void UpdatePromptAnimations()
    {
        for (int i = 0; i < m_prompts.Length; i++)
        {
            if (!m_prompts[i].PrepareToShow)
            {
                continue;
            }

            switch (m_prompts[i].m_type)
            {
                case PromptType.TargetArrow:
                    Vector3 targetScreenPos = FreeAimTargetsUI.ScreenCoordToNGUICoord(m_battleGame.TargetTankUnit.ScreenPos);
                    // Bobs the arrow up and down by 16 units, with a period of about 1.57 real
                    // seconds (2π/4), so it still moves while time is paused.
                    float anim = Mathf.Sin(Time.realtimeSinceStartup * 4) * 16f;
                    targetScreenPos.y += anim;
                    m_prompts[i].m_prompt.transform.localPosition = targetScreenPos;
                    
                    // The arrow's position still follows the target while hidden, and the arrow is
                    // shown only while the target tank is on screen.
                    if (m_battleGame.TargetTankUnit.IsOnScreen && !m_prompts[i].m_prompt.activeSelf)
                    {
                        m_prompts[i].m_prompt.SetActive(true);
                    }
                    else if (!m_battleGame.TargetTankUnit.IsOnScreen && m_prompts[i].m_prompt.activeSelf)
                    {
                        m_prompts[i].m_prompt.SetActive(false);
                    }
                    break;
            }
        }
    }

    // Shows the prompts of the given types, unless excluded for the current battle mechanic, and hides all others
    void SetPrompts(params PromptType[] types)
    {
        // When called with no arguments, types is an empty array, so every prompt is hidden. A
        // prompt of a listed type stays hidden if the current mechanic appears in its
        // m_excludeFor.
        for (int i = 0; i < m_prompts.Length; i++)
        {
            m_prompts[i].PrepareToShow = false;
            if (types != null)
            {
                for (int j = 0; j < types.Length; j++)
                {
                    if (types[j] == m_prompts[i].m_type)
                    {
                        m_prompts[i].PrepareToShow = true;

                        if (m_prompts[i].m_excludeFor != null)
                        {
                            for (int k = 0; k < m_prompts[i].m_excludeFor.Length; k++)
                            {
                                if (m_prompts[i].m_excludeFor[k] == BattleMechanic.MechanicType)
                                {
                                    m_prompts[i].PrepareToShow = false;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        // Shown or hidden in a second pass, once every prompt's flag has been decided.
        for (int i = 0; i < m_prompts.Length; i++)
        {
            if (m_prompts[i].PrepareToShow)
            {
                m_prompts[i].Show();
            }
            else
            {
                m_prompts[i].Hide();
            }
        }
    }

    // Log the shot stats when the application is paused
    void OnApplicationPause(bool paused)
    {
        // EndWin and EndLose are skipped because the Defeat and Victory handlers already logged
        // stats when those states were entered.
        if (paused && m_state != TutorialSystem.State.EndWin && m_state != TutorialSystem.State.EndLose)
        {
            LogShotStats(GAME_TutorialShotRate.EventLocation.Pause);
        }
    }

    void LogShotStats(GAME_TutorialShotRate.EventLocation location)
    {
        // Normal battles, and cases with no analytics or statistics, log nothing.
        if (AnalyticsManager.Instance == null || Statistics == null || IsNormalBattle)
        {
            return;
        }

        AnalyticsManager.Instance.LogEvent(new GAME_TutorialShotRate()
        {
            TutorialMission = m_currentTutorial,
            PerfectHits = Statistics.PlayerPerfects,
            GoodHits = Statistics.PlayerGoods,
            PoorHits = Statistics.PlayerPoors,
            Misses = Statistics.PlayerMisses,
            FiredFrom = location.ToString()
        });
    }
    #endregion

    /// <summary>
    /// Found in Start; while it is null, SetState skips the mechanic settings of each stage.
    /// </summary>
    MechanicTutorialUI m_mechanicTutorialUI;
}
