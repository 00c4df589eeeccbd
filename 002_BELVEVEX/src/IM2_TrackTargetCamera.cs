/*
 * Provides camera frames that orbit the player's turret while the battle is in the Locking or
 * LockingResult state, turning toward the aim target only when it drifts sideways past a screen
 * dead zone. Awake takes the battle controller, aim target and view from the HUD connector and
 * subscribes to state changes. Entering Locking resets the yaw to this object's current heading.
 * Each LateUpdate in those states turns m_rotation, places the camera at m_offset rotated around a
 * point 2 units above the turret, and aims it at that point; GetFrame packages the result.
 */
using UnityEngine;
using System;
using Battle;

public class IM2_TrackTargetCamera : CameraFrameProvider
{
    [SerializeField]
    private BattleHUDConnector m_connector;

    [SerializeField]
    private Vector3 m_offset = new Vector3(0, 1.5f, -5.0f);

    [SerializeField]
    private float m_deadZone = 300.0f;

    [SerializeField]
    private float m_activeZone = 200.0f;

    [SerializeField]
    private float m_rotationSpeed = 60.0f;

    [SerializeField]
    private GUIText m_guiText;

    private Quaternion m_desiredRot;
    private Vector3 m_desiredPos;
    private float m_interpValue;
    private float m_interpDuration = 1.5f;

    private Vector3 lastPos;

    private TurretControl m_playerTurret;

    private Vector3 CameraTarget { get { return TurretController.Turret.transform.position + new Vector3(0, 2, 0); } }

    private Quaternion m_rotation = Quaternion.identity;

    private Vector3 m_camPosition;
    private Quaternion m_camRotation;

    private CameraFrame m_frame;
    private BattleGameAB m_game;
    private BattleView m_view;

    private IM2_DesiredAimTarget m_aimTarget;

    /// <summary>
    /// Zones are authored for a 1024-pixel-wide screen and scale with width; at 2048 pixels,
    /// DeadZone is 300*2048/1024 = 600.
    /// </summary>
    public float DeadZone { get { return m_deadZone * Screen.width / 1024f; } }
    public float ActiveZone { get { return m_activeZone * Screen.width / 1024f; } }

    private TurretControl TurretController
    {
        get
        {
            // The turret is cached after the first successful lookup; it stays null until the view
            // has a player tank object.
            if (m_playerTurret != null)
            {
                return m_playerTurret;
            }

            if (m_view != null && m_view.PlayerTankObject != null)
            {
                m_playerTurret = m_view.PlayerTankObject.GetComponent<TurretControl>();
                return m_playerTurret;
            }

            return null;
        }
    }

    private BattleHUDConnector Connector
    {
        get
        {
            if (m_connector == null)
            {
                // Falls back to a scene search when no connector was assigned in the inspector,
                // and keeps the result.
                m_connector = FindObjectOfType(typeof(BattleHUDConnector)) as BattleHUDConnector;
            }

            return m_connector;
        }
    }


    void Awake()
    {
        if (Connector != null)
        {
            m_game = m_connector.BattleController;
            m_aimTarget = m_connector.AimTarget;
            m_view = m_connector.BattleView;

            if (m_game != null)
            {
                m_game.OnStateChange += HandleM_battleStateOnStateChange;
            }
        }

        m_frame = CameraFrame.CreateInstance<CameraFrame>();
    }

    void OnDestroy()
    {
        if (m_game != null)
        {
            // Unsubscribing stops the game from invoking the handler on a destroyed camera.
            m_game.OnStateChange -= HandleM_battleStateOnStateChange;
        }
    }

    void Start()
    {
    }

    void LateUpdate()
    {
        switch (m_game.State)
        {
            case BattleConstants.BattleState.Locking:
            case BattleConstants.BattleState.LockingResult:
                TrackDesiredTarget();
                break;
            default:
                {
                    // Outside the locking states the timer is reset, so it restarts from zero the
                    // next time locking begins.
                    m_interpValue = 0.0f;
                }
                break;
        }
    }

    private void HandleM_battleStateOnStateChange(BattleConstants.BattleState nextState)
    {
        switch (nextState)
        {
            case BattleConstants.BattleState.Locking:
                Initialise();
                break;
        }
    }

    void Initialise()
    {
        if (m_view.PlayerTankObject != null)
        {
            // Starts from the camera's current yaw, so tracking turns from where the camera
            // already faces instead of snapping.
            m_rotation = GetRotation(transform.forward);
            TrackDesiredTarget();
        }
    }

    void TrackDesiredTarget()
    {
        // With zero delta time, such as at timeScale 0, nothing moves and the previous position
        // and rotation are kept.
        if( Time.deltaTime == 0)
        {
            return;
        }

        Vector3 targetPosition = m_aimTarget.transform.position - CameraTarget;
        Quaternion targetRot = GetRotation(targetPosition);

        // Aim offset from screen centre; only its horizontal part is used below.
        Vector3 drawPos = m_aimTarget.ScreenPosition - new Vector3((float)(Screen.width / 2), (float)(Screen.height / 2), 0);
        
        // Example: aim 700 px from centre with DeadZone 600 gives dist 100; with ActiveZone 400
        // the turn speed is scaled by 0.25, so 60 deg/s becomes 15 deg/s.
        float dist = Mathf.Abs(drawPos.x) - DeadZone;
        float interp = 0.0f;

        if(dist > 0.0f)
        {
            interp =  Mathf.Clamp01( dist / ActiveZone);
            m_rotation = Quaternion.RotateTowards( m_rotation, targetRot, m_rotationSpeed * Time.deltaTime * interp );
        }

        interp = Mathf.Clamp01(m_interpValue / m_interpDuration);
        m_interpValue += Time.deltaTime;

        // Order matters: LookAt reads m_camPosition, so it must be set from the new position first
        // or the camera would aim from last frame's spot.
        UpdatePosition();
        m_camPosition = m_desiredPos;

        LookAt();
        m_camRotation = m_desiredRot;

        if (m_guiText != null)
        {
            string val = string.Format("Screen [{0},{1}], screenDist {2}, Aim [{3},{4}]", Screen.width, Screen.height, dist, m_aimTarget.ScreenPosition.x, m_aimTarget.ScreenPosition.y);
            m_guiText.text = val;
        }
    }

    Quaternion GetRotation(Vector3 dir)
    {
        // Yaw only, so pitch is ignored; a direction of (1, y, 1) gives 45 degrees about the up
        // axis.
        float yaw = Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;
        return Quaternion.AngleAxis(yaw, Vector3.up);
    }

    void UpdatePosition()
    {
        // At yaw 0 the camera sits at the target plus (0, 1.5, -5): above and behind it.
        Vector3 loc = m_rotation * m_offset + CameraTarget;
        m_desiredPos = loc;
    }

    void LookAt()
    {
        // Without a camera component m_desiredRot is not updated and the previous rotation is
        // reused.
        if (camera != null)
        {
            Vector3 dir = CameraTarget - m_camPosition;
            dir.Normalize();

            m_desiredRot = Quaternion.LookRotation(dir);
        }
    }  

    public override CameraFrame GetFrame()
    {                    
        // Refreshes the frame with the latest pose and this camera's field of view;
        // GetLastCalculatedFrame returns it without refreshing.
        m_frame.Set(m_camPosition, m_camRotation, camera.fieldOfView, 1.0f);

        return m_frame;
    }

    public override CameraFrame GetLastCalculatedFrame()
    {
        return m_frame;
    }
}
