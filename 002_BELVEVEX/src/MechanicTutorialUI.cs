/*
 * Shows and hides tutorial hint and input objects as the player's tank and the battle change
 * state, and pauses the tank to wait for player input. Start takes the player and target units
 * from BattleGameAB.Instance, hides every prompt, turns the tutorial and prompts off, and
 * subscribes to both state events; without a player unit none of that happens and Update returns
 * at once. TankStateChange swaps the visible prompt set on each transition, while Update polls the
 * tank state every frame to show the input prompts and pause, or to raise reminder prompts after
 * inactivity. Each Show method also checks ShowPrompts, so nothing appears unless the tutorial,
 * the prompts flag or a reminder enables it.
 */
using UnityEngine;
using Battle;

/// <summary>
/// Controls activation and deactivation of UI elements used during the tutorial and intro battles.
/// </summary>
public class MechanicTutorialUI : MonoBehaviour {

    [SerializeField]
    private GameObject m_tutorialReloadPhase;

    [SerializeField]
    private GameObject m_startInput;

    [SerializeField]
    private GameObject m_phase1Hint;

    [SerializeField]
    private GameObject m_phase1Input;

    [SerializeField]
    private GameObject m_phase2Hint;

    [SerializeField]
    private GameObject m_phase2Input;

    /// <summary>
    /// Scale used by the parameterless SlowMoSpeed; calling SlowMoSpeed(float) overwrites it with
    /// the new scale.
    /// </summary>
    [SerializeField]
    private float m_slowMoSpeed = 0.2f;

    /// <summary>
    /// When false, Update hides the phase hint before showing that phase's input; when true, both
    /// stay visible together.
    /// </summary>
    [SerializeField]
    private bool m_showHintAndInput;

    private BattleGameAB m_game;
    private BattleMechanic m_tankUnit;
    private BattleMechanic m_targetUnit;
    /// <summary>
    /// Seconds counted by Inactivity while in AwaitShot, Aiming or Firing; entering AwaitShot,
    /// Aiming or Firing sets it back to zero.
    /// </summary>
    private float m_inactiveTimer;

    /// <summary>
    /// Inactivity only reports true while this is above zero, so at its initial -1 the inactivity
    /// reminder never triggers.
    /// </summary>
    private float m_inactivityTimeOut = -1.0f;
    private bool m_enableTutorial;
    private bool m_showPrompts;

    /// <summary>
    /// The setter forwards the value to the tank's TutorialMode when a tank exists; setting true
    /// also turns ShowPrompts on, but setting false leaves ShowPrompts unchanged.
    /// </summary>
    public bool EnableTutorial
    {
        get
        {
            return m_enableTutorial;
        }

        set
        {
            m_enableTutorial = value;
            if (m_tankUnit != null) m_tankUnit.TutorialMode = value;

            if (value == true) ShowPrompts = true;
        }
    }

    /// <summary>
    /// Reads and writes the player unit directly, so it needs Start to have found a player unit
    /// first.
    /// </summary>
    public bool DisablePoorShots
    {
        get
        {
            return m_tankUnit.DisablePoorShots;
        }

        set
        {
            m_tankUnit.DisablePoorShots = value;
        }
    }

    /// <summary>
    /// Are the interactive prompts on/off.
    /// These are the images and PCFX_BillBoards, user input is stil waited on
    /// </summary>
    public bool ShowPrompts
    {
        get
        {
            // True if either the stored flag or a reminder is on, so setting ShowPrompts to false
            // does not hide prompts while ShowReminderPrompts is true.
            return m_showPrompts || ShowReminderPrompts ? true : false;
        }

        set
        {
            m_showPrompts = value;
        }
    }

    /// <summary>
    /// Will force a reminder prompt, after certain events; ie hit/miss.
    /// </summary>
    public bool ShowReminderPrompts
    {
        // Set by Update after inactivity; cleared when the game enters Idle, PreLock or Locking
        // and when the tank reaches WaitingForReset.
        get;
        set;
    }

    private void Start() {

        m_game = BattleGameAB.Instance;
        if (m_game != null) {
            m_tankUnit = m_game.PlayerTankUnit;
            m_targetUnit = m_game.TargetTankUnit;
        }

        HideAll();

        if (m_tankUnit != null)  {

            // Resets the player's time scale to its default before any state events arrive.
            m_tankUnit.TimeScale = m_tankUnit.DefaultTimeScale;

            EnableTutorial = false;
            // Set explicitly because the EnableTutorial setter above never turns ShowPrompts off.
            ShowPrompts = false;

            // Subscriptions happen only with a player unit, so without one no prompt ever reacts
            // to state changes.
            m_game.OnStateChange += GameStateChange;
            m_tankUnit.OnStateChange += TankStateChange;
        }
    }

    private void HideAll() {
        HideReloadHint();
        HideStartInput();
        HidePhase1Hint();
        HidePhase1Input();
        HidePhase2Hint();
        HidePhase2Input();
    }

    private void GameStateChange(BattleConstants.BattleState newState) {
        switch (newState)
        {
            case BattleConstants.BattleState.Idle:
            case BattleConstants.BattleState.PreLock:
            case BattleConstants.BattleState.Locking:
                ShowReminderPrompts = false;
                break;
        }
    }

    private void TankStateChange(TankState newState) {

        switch (newState) {

            case TankState.Idle:
                break;

            case TankState.Waiting:
                break;

            case TankState.BonusCharge:
                ShowReloadHint();
                break;

            case TankState.Reloading:
                ShowReloadHint();
                break;

            case TankState.PreAiming:
                break;

            case TankState.AwaitShot:

                // Only the tutorial pauses here; phase prompts from the previous shot are cleared
                // and the timer restarts before the start prompt shows.
                if (EnableTutorial) Pause();

                HidePhase1Hint();
                HidePhase1Input();
                HidePhase2Hint();
                HidePhase2Input();

                m_inactiveTimer = 0.0f;
                ShowStartInput();
                break;

            case TankState.Aiming:
                UnPause();
                HideReloadHint();
                HideStartInput();
                m_inactiveTimer = 0.0f;
                ShowPhase1Hint();
                break;

            // PreFiring shows the phase 2 hint without restarting the inactivity timer, while
            // Firing below also resets it.
            case TankState.PreFiring:
                UnPause();
                HidePhase1Hint();
                HidePhase1Input();
                ShowPhase2Hint();
                break;

            case TankState.Firing:
                UnPause();
                HidePhase1Hint();
                HidePhase1Input();
                m_inactiveTimer = 0.0f;
                ShowPhase2Hint();
                break;

            case TankState.ShotFired:
                UnPause();
                break;

            case TankState.WaitingForReset:
                HidePhase2Hint();
                HidePhase2Input();
                ShowReminderPrompts = false;
                break;

                #pragma warning disable 162
            case TankState.FinishedDead:
                break;

            case TankState.FinishedAlive:
                break;
                #pragma warning restore 162
        }
    }

    private void Update() {

        if (m_tankUnit == null) {
            return;
        }

        switch (m_tankUnit.State) {

            case TankState.AwaitShot:

                if (Inactivity()) {
                    ShowReminderPrompts = true;
                    ShowStartInput();
                    Pause();
                }
                break;

            case TankState.Aiming:
                // While the tutorial tank waits for input, this re-pauses every frame; the
                // TankStateChange cases for the next states call UnPause.
                if (m_tankUnit.TutorialMode && m_tankUnit.AwaitingInput) {
                    if (!m_showHintAndInput) HidePhase1Hint();
                    ShowPhase1Input();
                    Pause();
                } else if (Inactivity()) {
                    ShowReminderPrompts = true;
                    ShowPhase1Hint();
                }
                break;

            case TankState.Firing:
                if (m_tankUnit.TutorialMode && m_tankUnit.AwaitingInput) {
                    if (!m_showHintAndInput) HidePhase2Hint();
                    ShowPhase2Input();
                    Pause();
                } else if (Inactivity()) {
                    ShowReminderPrompts = true;
                    ShowPhase2Hint();
                }
                break;
        }

        // Keeps the target unit running at the same speed as the player, including during pauses
        // or slow motion set on the player.
        m_targetUnit.TimeScale = m_tankUnit.TimeScale;
    }

    /// <summary>
    /// Adds this frame's time on every call, so the count only grows while Update is in a state
    /// that calls it. For example, with a 5 second timeout and no prompts, it turns true after 5
    /// seconds; Update then sets ShowReminderPrompts, which makes ShowPrompts true, so later calls
    /// return false.
    /// </summary>
    private bool Inactivity() {
        m_inactiveTimer += Time.deltaTime;
        if (m_inactiveTimer >= m_inactivityTimeOut && ShowPrompts == false && m_inactivityTimeOut > 0.0f) return true;
    return false;
    }

    private void Pause() {
        m_tankUnit.Pause = true;
    }

    private void UnPause() {
        m_tankUnit.Pause = false;
    }

    /// <summary>
    /// Unpauses and restores the player's default time scale.
    /// </summary>
    private void NormalSpeed() {
        m_tankUnit.Pause = false;
        m_tankUnit.TimeScale = m_tankUnit.DefaultTimeScale;
    }

    private void SlowMoSpeed() {
        SlowMoSpeed(m_slowMoSpeed);
    }

    /// <summary>
    /// Unpauses the player at the given scale and stores it as the scale for the parameterless
    /// overload.
    /// </summary>
    public void SlowMoSpeed(float scale) {
        m_tankUnit.Pause = false;
        m_slowMoSpeed = scale;
        m_tankUnit.TimeScale = scale;
    }

    /// <summary>
    /// Each Show method activates its object only if it is assigned, currently inactive and
    /// ShowPrompts is true; Hide methods skip the ShowPrompts check, so hiding works even while
    /// prompts are off.
    /// </summary>
    public void ShowReloadHint() {
        if (m_tutorialReloadPhase != null && m_tutorialReloadPhase.activeSelf == false && ShowPrompts) m_tutorialReloadPhase.SetActive(true);
    }

    public void HideReloadHint() {
        if (m_tutorialReloadPhase != null && m_tutorialReloadPhase.activeSelf) m_tutorialReloadPhase.SetActive(false);
    }


    public void ShowStartInput() {
        if (m_startInput != null && m_startInput.activeSelf == false && ShowPrompts) m_startInput.SetActive(true);
    }

    public void HideStartInput() {
        if (m_startInput != null && m_startInput.activeSelf) m_startInput.SetActive(false);
    }


    public void ShowPhase1Hint() {
        if (m_phase1Hint != null && m_phase1Hint.activeSelf == false && ShowPrompts) m_phase1Hint.SetActive(true);
    }

    public void HidePhase1Hint() {
        if (m_phase1Hint != null && m_phase1Hint.activeSelf) m_phase1Hint.SetActive(false);
    }

    public void ShowPhase1Input() {
        if (m_phase1Input != null && m_phase1Input.activeSelf == false && ShowPrompts) m_phase1Input.SetActive(true);
    }

    public void HidePhase1Input() {
        if (m_phase1Input != null && m_phase1Input.activeSelf) m_phase1Input.SetActive(false);
    }


    public void ShowPhase2Hint() {
        if (m_phase2Hint != null && m_phase2Hint.activeSelf == false && ShowPrompts) m_phase2Hint.SetActive(true);
    }

    public void HidePhase2Hint() {
        if (m_phase2Hint != null && m_phase2Hint.activeSelf) m_phase2Hint.SetActive(false);
    }

    public void ShowPhase2Input() {
        if (m_phase2Input != null && m_phase2Input.activeSelf == false && ShowPrompts) m_phase2Input.SetActive(true);
    }

    public void HidePhase2Input() {
        if (m_phase2Input != null && m_phase2Input.activeSelf) m_phase2Input.SetActive(false);
    }
}
