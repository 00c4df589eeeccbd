/*
 * Draws the player's reload progress as two radial sprites whose arcs move apart from 180 degrees,
 * and runs a timed bonus charge phase with sound and pulsing after the reload bar resets. Start
 * subscribes to the game state and to the player's BattleReloadBar OnReset. The first reset after
 * each PreCombat counts as a bonus, and later resets do not. While the bonus timer is zero or
 * above, UpdateBar keeps the reloader not ready for combat; once the timer goes negative, it marks
 * the reloader ready.
 */
using UnityEngine;
using Battle;

public class RadialReloadBarUI : ReloadBar {

    [SerializeField]
    private RadialSprite m_radialSpriteLeft;

    [SerializeField]
    private RadialSprite m_radialSpriteRight;

    private BattleGameAB m_game;
    private BattleReloadBar m_reloadBar;
    private float m_bonusTimer;
    private Color m_leftColor;
    private Color m_rightColor;
    private ReloadPulse m_pulser;

    private float m_chargeVolumne;
    /// <summary>
    /// Starts true and is set true again on PreCombat; ResetReload clears it, so only one bonus
    /// reset happens per combat.
    /// </summary>
    private bool m_bonusCharge = true;

    protected RadialSprite RadialSpriteLeft
    {
        get
        {
            return m_radialSpriteLeft;
        }
    }

    protected RadialSprite RadialSpriteRight
    {
        get
        {
            return m_radialSpriteRight;
        }
    }

    protected BattleReloadBar ReloadBar
    {
        get
        {
            return m_reloadBar;
        }
    }

    private void Awake()
    {
        m_pulser = GetComponent<ReloadPulse>();
    }

    private void Start () {

        m_game = BattleGameAB.Instance;
        if (m_game != null) {
            m_game.OnStateChange += GameStateChanged;
            m_reloadBar = m_game.PlayerTankUnit.GetComponent<BattleReloadBar>();
            m_reloadBar.OnReset += ResetReload;
        }

        m_leftColor = m_radialSpriteLeft.renderer.sharedMaterial.color;
        m_rightColor = m_radialSpriteRight.renderer.sharedMaterial.color;
    }

    private void GameStateChanged(BattleConstants.BattleState state) {
        switch (state)
        {
            case BattleConstants.BattleState.PreCombat:
                m_bonusCharge = true;
                break;
        }
    }

    private void Update () {
        if (m_reloadBar != null) {
            UpdateBar(m_reloadBar);
        }
    }

    private void ResetReload(BattleReloadBar reloadBar) {
        Reset(m_bonusCharge);
        m_bonusCharge = false;
    }

    public override void Reset() {
        Reset(false);
    }

    public override void Reset(bool bonus) {
        base.Reset(bonus);
        if (bonus) {
            // Bonus charge lasts 1.25 seconds of frame time, counted down in UpdateBar.
            m_bonusTimer = 1.25f;
            AudioManager.PlaySound("UI/AIM_BOOST");
        } else {
            // A zero timer still passes the check in UpdateBar once, so even a non-bonus reset
            // keeps the reloader not ready for one frame.
            m_bonusTimer = 0.0f;
        }
    }

    public override void UpdateBar(BattleReloadBar reloader)
    {

        // For example, ReloadPosition 0.5 gives left 270 and right 90; at 1.0 they reach 360 and
        // 0.
        m_radialSpriteLeft.ArcEnd = 180.0f + (reloader.ReloadPosition * 180.0f);
        m_radialSpriteRight.ArcEnd = 180.0f - (reloader.ReloadPosition * 180.0f);

        if (m_bonusTimer >= 0.0f) {
            reloader.IsReadyForCombat = false;

            // The bonus position is rounded up to a whole step out of POWER_SOUND_STEPS, and the
            // sound's Power parameter is updated only when StepVolume returns true.
            if( Utilities.StepVolume( Mathf.Ceil(reloader.LockBonusPosition * ReloadBarVisualV3.POWER_SOUND_STEPS), ref m_chargeVolumne, ReloadBarVisualV3.POWER_SOUND_STEPS ) ) {
                AudioManager.UpdateSound("UI/AIM_BOOST", "Power", m_chargeVolumne);
            }

            m_bonusTimer -= Time.deltaTime;
            if (m_bonusTimer < 0.0f) {
                AudioManager.StopSound("UI/AIM_BOOST");
            }

            if (m_pulser != null) m_pulser.Pulse();

        } else {

            reloader.IsReadyForCombat = true;

            if (m_pulser != null)  m_pulser.Constant();
        }
    }

    public override void UpdatePosition(Vector3 localPos)
    {
        // Do nothing, this bar won't move at all.
    }
}
