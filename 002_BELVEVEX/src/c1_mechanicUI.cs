/*
 * Keeps the player's mechanic UI root visible only while it is useful, and hides it whenever the
 * kill camera is enabled. Start subscribes to the game and player state events when a game
 * instance exists, finds the KillCamera on the main camera, then hides the root. Game states other
 * than PreCombat and Combat hide the root. Tank BonusCharge and Reloading show it, and
 * WaitingForReset hides it.
 */
using UnityEngine;
using Battle;

public class c1_mechanicUI : MonoSingleton<c1_mechanicUI> {

    [SerializeField]
    private TrackTarget m_movingRoot;

    [SerializeField]
    private RadialReloadBarUI m_reloadBarUI;

    [SerializeField]
    private RadialAimingUI m_aimingUI;

    private BattleGameAB m_game;
    private BattleMechanic m_tankUnit;

    private KillCamera m_killCamera;

    private void Start () {
        m_game = BattleGameAB.Instance;
        if (m_game != null) {
            m_tankUnit = m_game.PlayerTankUnit;
            m_game.OnStateChange += GameStateChanged;
            m_tankUnit.OnStateChange += TankStateChanged;
        }

        if (Camera.main != null) {
            m_killCamera = Camera.main.GetComponent<KillCamera>();
        }

        Reset();
    }

    private void Reset() {
        m_movingRoot.gameObject.SetActive(false);
    }

    private void Update () {
        // Checked every frame, so an enabled kill camera overrides any show from a state event.
        if (m_killCamera != null && m_killCamera.enabled) {
            m_movingRoot.gameObject.SetActive(false);
        }
    }

    private void GameStateChanged(BattleConstants.BattleState state)
    {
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
    /// Tank states not listed leave the root's visibility as the last event set it.
    /// </summary>
    private void TankStateChanged(TankState state)
    {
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
