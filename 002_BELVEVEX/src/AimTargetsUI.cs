/*
 * Shows an on-screen aim reticle during battle that either points toward the target tank or
 * switches to an on-target graphic. Awake finds the nearest ancestor UIRoot and the HUD connector,
 * which leads to the battle controller. The UIRoot is held statically, so ManualHeight is shared
 * by all instances. Each LateUpdate syncs the reticle with the tutorial pause state, or shows it
 * once HadUserInput is set. It then chooses the graphic by LockQuality and rotates the arrow from
 * AimPosition toward the target's screen position. The two turret methods are empty virtual hooks.
 */
using UnityEngine;

public class AimTargetsUI : TutorialUIPrompt {

    [SerializeField]
    protected BattleHUDConnector m_HUDConnector;

    [SerializeField]
    protected Transform m_aimTargetUI;
    [SerializeField]
    protected Transform m_targetDirectionUI;

    [SerializeField]
    protected Transform m_onTarget;
    [SerializeField]
    protected Transform m_offTarget;

    public Vector3 AimPosition { get; set; }
    public Vector3 TargetPosition { get; set; }

    public float LockQuality { get; set; }

    public bool HadUserInput;

    protected BattleGameAB m_game;

    private AimBar_BB m_aimBar;
    protected AimBar_BB AimBar {
        get {
            // Looked up from the player tank unit on first use and cached, and looked up again
            // while still null.
            if(m_aimBar == null) {
                m_aimBar = BattleGameAB.Instance.PlayerTankUnit.GetComponent<AimBar_BB>();
            }
            return m_aimBar;
        }
    }

    static UIRoot m_root;
    private static float m_manualHeight = 768f;
    public static float ManualHeight {
        // Falls back to 768 when no UIRoot was found.
        get { return m_root != null ? m_root.manualHeight : m_manualHeight; }
    }

    protected virtual void Awake() {
        // Walks up the parents and stops at the first UIRoot. Because the field is static, the
        // last instance to run Awake sets it for all.
        for(Transform t = transform.parent;t != null;t = t.parent) {
            UIRoot root = t.GetComponent<UIRoot>();
            if (root != null) {
                m_root = root;
                break;
            }
        }

        if( m_HUDConnector == null ) {
            // The scene is only searched when the inspector left the field empty; the next line
            // dereferences it either way.
            m_HUDConnector = GameObject.FindObjectOfType<BattleHUDConnector>();
        }
        m_game = m_HUDConnector.BattleController;
    }

    protected virtual void LateUpdate() {
        // Fires only when the reticle's active state disagrees with the pause state, and sets it
        // to the opposite of IsPaused.
        if(TutorialSystem.Instance != null && TutorialSystem.Instance.IsPaused == m_aimTargetUI.gameObject.activeSelf) {
            m_aimTargetUI.gameObject.SetActive(!TutorialSystem.Instance.IsPaused);
        }
        else if(HadUserInput) {
            m_aimTargetUI.gameObject.SetActive(true);
            Vector3 targetPos = (Vector3)BattleGameAB.Instance.TargetTankUnit.ScreenPos;
            Vector3 dir = targetPos - AimPosition;
            // Flattens the direction onto the screen plane.
            dir.z = 0f;

            // A LockQuality of zero or below counts as off target.
            if(LockQuality <= 0f)
            {
                float angle = Mathf.Atan2(dir.y, dir.x)*Mathf.Rad2Deg;
                // Atan2 measures from +x, so subtracting 90 aims an arrow drawn pointing up. A
                // target directly to the right gives -90, turning the arrow to face right.
                angle -= 90f;

                if(m_targetDirectionUI != null) {
                    m_targetDirectionUI.transform.localRotation = Quaternion.AngleAxis(angle, Vector3.forward);
                }

                // The activeSelf checks avoid calling SetActive when the state already matches.
                if(m_onTarget.gameObject.activeSelf) {
                    m_onTarget.gameObject.SetActive(false);
                }

                if(!m_offTarget.gameObject.activeSelf) {
                    m_offTarget.gameObject.SetActive(true);
                }
            }
            else {
                if(!m_onTarget.gameObject.activeSelf) {
                    m_onTarget.gameObject.SetActive(true);
                }

                if(m_offTarget.gameObject.activeSelf) {
                    m_offTarget.gameObject.SetActive(false);
                }
            }
        }
        else {
            m_aimTargetUI.gameObject.SetActive(false);
        }
    }

    public virtual void ShowAll(bool show) {
        if(gameObject.activeSelf != show) {
            gameObject.SetActive(show);
        }
    }

    public virtual void ShowTurretAimGraphic(bool show) {

    }

    public virtual void SetTurretAimState(bool onTarget) {

    }

    public void ShowTargetGraphic(bool show) {
        // Sets both graphics to the same state, unlike LateUpdate, which shows only one at a time.
        if(m_onTarget.gameObject.activeSelf != show) {
            m_onTarget.gameObject.SetActive(show);
        }

        if(m_offTarget.gameObject.activeSelf != show) {
            m_offTarget.gameObject.SetActive(show);
        }
    }
}
