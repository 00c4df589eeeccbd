/*
 * Shows reload progress by rotating a container between two angles, cropping a material through
 * _SliceY, and showing a reloading text until the reload completes. It runs a bonus charge phase
 * after the first reset following each PreCombat. Start takes the player unit and its
 * BattleReloadBar from BattleGameAB.Instance with no null checks, and Update draws every frame, so
 * both must exist. If the tank's DisableReloadBonusPhase is set, the bonus branch is skipped, the
 * reloader counts as ready at once, and the timer does not count down.
 */
using UnityEngine;
using Battle;

/// <summary>
/// c2 reloader ui.
/// </summary>
public class c2_reloaderUI : ReloadBar {

    /// <summary>
    /// Container angle at ReloadPosition 0; with the defaults, position 0.5 gives a rotation of −90
    /// degrees.
    /// </summary>
    [SerializeField]
    private float m_starReloadAngle = -180.0f;

    [SerializeField]
    private float m_endReloadAngle;

    [SerializeField]
    private Transform m_reloadCenter;

    [SerializeField]
    private Material m_reloadBarMaterial;

    [SerializeField]
    private GameObject m_reloadingText;

    private BattleGameAB m_game;
    private BattleReloadBar m_reloadBar;
    private BattleMechanic m_tankUnit;

    private float m_bonusTimer;
    private ReloadPulse m_pulser;
    private float m_chargeVolumne;
    /// <summary>
    /// Set on PreCombat and cleared by the first reset, so only that reset gets the bonus.
    /// </summary>
    private bool m_bonusCharge = true;

    private void Start() {

        m_pulser = GetComponent<ReloadPulse>();

        m_game = BattleGameAB.Instance;
        m_game.OnStateChange += GameStateChanged;
        m_tankUnit = m_game.PlayerTankUnit;

        m_reloadBar = m_game.PlayerTankUnit.GetComponent<BattleReloadBar>();
        m_reloadBar.OnReset += ResetReload;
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
            // Bonus phase length in seconds; a non-bonus reset sets zero, which still holds the
            // reloader not ready for one frame.
            m_bonusTimer = 1.25f;
            AudioManager.PlaySound("UI/AIM_BOOST");
        } else {
            m_bonusTimer = 0.0f;
        }
    }

    private void GameStateChanged(BattleConstants.BattleState state) {
        switch (state) {
            case BattleConstants.BattleState.PreCombat:
                m_bonusCharge = true;
                break;
        }
    }

    private void Update() {
        UpdateBar(m_reloadBar);
    }

    public override void UpdateBar(BattleReloadBar reloader) {

        // Rotate container to get reload bar visually correct
        m_reloadCenter.transform.rotation = Quaternion.AngleAxis(Mathf.Lerp(m_starReloadAngle, m_endReloadAngle, reloader.ReloadPosition), Vector3.forward);

        // Crop the reload shader at the correct percentage
        m_reloadBarMaterial.SetFloat("_SliceY", reloader.ReloadPosition);

        // Show reload text based to reload status
        m_reloadingText.SetActive(reloader.ReloadPosition < 1.0f ? true : false);

        // Handle bonus 'charging' period
        if (m_bonusTimer >= 0.0f && m_tankUnit.DisableReloadBonusPhase == false) {
            // The reloader stays not ready for combat until the bonus timer goes negative.
            reloader.IsReadyForCombat = false;

            // The bonus position is rounded up to whole steps out of POWER_SOUND_STEPS, and the
            // sound's Power parameter is updated only when StepVolume returns true.
            if( Utilities.StepVolume( Mathf.Ceil(reloader.LockBonusPosition * ReloadBarVisualV3.POWER_SOUND_STEPS), ref m_chargeVolumne, ReloadBarVisualV3.POWER_SOUND_STEPS ) ) {
                AudioManager.UpdateSound("UI/AIM_BOOST", "Power", m_chargeVolumne);
            }
            
            // count down to bonus being over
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
}
