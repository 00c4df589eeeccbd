/*
 * Shows the c2 mechanic UI root during PreCombat, Combat and the tank's BonusCharge and Reloading
 * states. It hides the root in other game states, on WaitingForReset, and while the kill camera is
 * enabled. Unlike c1_mechanicUI, Start does not check for nulls, so it needs a game instance, a
 * player unit and a main camera. The root starts hidden.
 */
using UnityEngine;
using Battle;

/// <summary>
/// c2 mechanic User Interface
/// </summary>
public class c2_mechanicUI : MonoSingleton<c2_mechanicUI> {

    [SerializeField]
    private TrackTarget m_movingRoot;

    [SerializeField]
    private c2_reloaderUI m_reloadBarUI;

    [SerializeField]
    private c2_aimingUI m_aimingUI;

    private BattleGameAB m_game;
    private BattleMechanic m_tankUnit;

    private KillCamera m_killCamera;

    private void Start() {
        m_game = BattleGameAB.Instance;
        m_tankUnit = m_game.PlayerTankUnit;
        m_game.OnStateChange += GameStateChanged;
        m_tankUnit.OnStateChange += TankStateChanged;

        m_killCamera = Camera.main.GetComponent<KillCamera>();

        Reset();
    }

    private void Reset() {
        m_movingRoot.gameObject.SetActive(false);
    }

    private void Update() {
        // Runs every frame, so an enabled kill camera keeps the root hidden whatever the last
        // state event set.
        if (m_killCamera != null && m_killCamera.enabled) {
            m_movingRoot.gameObject.SetActive(false);
        }
    }

    private void GameStateChanged(BattleConstants.BattleState state) {
        switch (state) {
            case BattleConstants.BattleState.PreCombat:
                m_movingRoot.gameObject.SetActive(true);
                break;
            case BattleConstants.BattleState.Combat:
                m_movingRoot.gameObject.SetActive(true);
                break;
            default:
                m_movingRoot.gameObject.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Tank states not listed leave the root as the last event set it.
    /// </summary>
    private void TankStateChanged(TankState state) {
        switch (state) {
            case TankState.BonusCharge:
                m_movingRoot.gameObject.SetActive(true);
                break;
            case TankState.Reloading:
                m_movingRoot.gameObject.SetActive(true);
                break;
            case TankState.WaitingForReset:
                m_movingRoot.gameObject.SetActive(false);
                break;
        }
    }
}
