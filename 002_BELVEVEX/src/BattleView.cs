/*
 * Drives the on-screen side of a tank battle: it listens to the battle game singleton for resets,
 * state changes and fired shots, and turns them into tank objects, camera switches, sounds,
 * particles and physics pushes. A reset runs SetupBattle, which builds the player tank once and
 * reuses it afterwards. Each waypoint change on the player's route reads marker components that
 * can spawn a fresh enemy tank, adjust the camera or set the mission point. A fired shot stores
 * its details, starts a 0.5-second timer and launches a pooled shell. Update counts that timer
 * down during combat and applies the hit effects when it runs out. Update also handles
 * fast-forward, pause audio, the enemy's on-screen flag and the delayed end of the battle.
 */
using System;
using UnityEngine;

public class BattleView : MonoBehaviour
{
    [SerializeField] private BattleGameBase m_BattleGameObject;
    /// <summary>
    /// Enemy tank's route. It is taken from the SpawnEnemy marker of the current player waypoint,
    /// and may be set to null when that marker has none. It is told to hold its tank when the
    /// target dies.
    /// </summary>
    [SerializeField] private WaypointControl m_TargetWaypointController = null;

    [SerializeField] private Camera m_Camera;
    /// <summary>
    /// Overwritten in SetupBattle with the TargetCamera found on m_Camera, so the assigned value
    /// only matters until the first reset.
    /// </summary>
    [SerializeField] private TargetCamera m_TargetCamera;
    /// <summary>
    /// Besides playing the finishing shot, its enabled flag is read as "kill cam active". While it
    /// is on, damage and hit animations and the player's hit impulse are skipped.
    /// </summary>
    [SerializeField] private KillCamera m_KillCamera;
    [SerializeField] private IM2_TrackTargetCamera m_IM2TrackCamera;
    [SerializeField] private CameraController m_camController;
    [SerializeField] private ResultsScreenCamera m_resultsScreenCamera = null;

    /// <summary>
    /// Player tank's route. Its waypoint event drives HandleWayPointChange, and Update rewrites its
    /// HoldTank every frame.
    /// </summary>
    [SerializeField] private WaypointControl m_WaypointControl;

    [SerializeField] private FxAnimator m_fxAnimator = null;
    [SerializeField] private CameraShake m_CameraShakerTankHit;
    [SerializeField] private CameraShake m_UICameraShakerTankHit;
    [SerializeField] private CameraShake m_CameraShakerFireGun;

    [SerializeField] private MoveableHUD m_moveableHud = null;
    [SerializeField] private GlobalHUD m_globalHud;

    [SerializeField] private BattleViewLevel m_battleLevel;
    [SerializeField] private GameObject m_terrain;

    /// <summary>
    /// When assigned, it replaces ActivePlayerTank on every setup, even when one was already set.
    /// </summary>
    [SerializeField] private PlayerTank m_PlayerTankOverride;
    [SerializeField] private bool m_zoomAim = false;
    [SerializeField] private ProjectileScript m_projectile = null;
    /// <summary>
    /// Built once in SetupBattle and kept across resets; OnBattleReset only resets it. The enemy
    /// object, in contrast, is destroyed and rebuilt at each spawn marker.
    /// </summary>
    private TankObject m_PlayerTank;
    private TankObject m_EnemyTank;

    private Battle.BattleConstants.ViewState m_state = Battle.BattleConstants.ViewState.Combat;

    /// <summary>
    /// Fast-forward tuning. Time scale moves toward the target at rate × deltaTime per frame.
    /// deltaTime is itself scaled, so the ramp speeds up as the scale grows. With rate 3 and 0.02 s
    /// frames, the first step is 1 → 1.06.
    /// </summary>
    [SerializeField] private float m_FastforwardSpeedMax = 3.25f;
    [SerializeField] private float m_FastforwardSpeedRate = 3f;
    /// <summary>
    /// Overwritten on every UpdateTimeScale call with either 1 or the max, so the serialized value
    /// only seeds the first frame.
    /// </summary>
    [SerializeField] private float m_FastforwardTargetSpeed = 1f;

    /// <summary>
    /// Seconds left before EndBattle is called. Zero means no countdown. Victory and Defeat set it
    /// to 4, and a reset clears it.
    /// </summary>
    private float m_EndingTimer;
    public static BattleView Instance { get; private set; }
    /// <summary>
    /// Invoked with the winner's and then the loser's tank object, at the very end of
    /// ActivateKillCam.
    /// </summary>
    public Action<GameObject, GameObject> OnKillCam;
    private Battle.BattleConstants.BattleState lastState { get; set; }
    /// <summary>
    /// Shell pool, filled in Start with three copies of m_projectile. SetupBattle returns any
    /// in-flight shells to it.
    /// </summary>
    private InstanceManager<ProjectileScript> m_projectiles;

    /// <summary>
    /// Latest mission point reached on the player's route. It stays until another waypoint carries
    /// a WaypointMissionPoint marker, and it goes back to None on each setup.
    /// </summary>
    public WaypointMissionPoint.MissionPoint CurrentMissionPoint { get; protected set; }

    public TankObject PlayerTankObject
    {
        get { return m_PlayerTank; }
    }

    public TankObject EnemyTankObject
    {
        get { return m_EnemyTank; }
    }

    public BattleGameBase BattleGame
    {
        get { return m_BattleGameObject; }
        set { m_BattleGameObject = value; }
    }

    public Camera Camera
    {
        get { return m_Camera; }
        set { m_Camera = value; }
    }

    public BattleViewLevel BattleLevel
    {
        get { return m_battleLevel; }
        set { m_battleLevel = value; }
    }

    public GameObject Terrain
    {
        get { return m_terrain; }
        set { m_terrain = value; }
    }

    /// <summary>
    /// Looked up from the singleton on every access, which is why OnDestroy tests it for null
    /// before unsubscribing.
    /// </summary>
    private BattleGameAB Game { get { return BattleGameAB.Instance; } }
    public Tank ActivePlayerTank { get; set; }
    public BattleSettings ActiveBattleSettings { get; set; }
    public EnemyTank ActiveEnemyTank { get; set; }
    public bool IsTutorial
    {
        get { return Game.IsTutorial; }
    }

    /// <summary>
    /// Update copies Game.IsFastForwarding into this every frame, so any value set from outside
    /// only lasts until the next frame.
    /// </summary>
    public bool FastForward { get; set; }

    public Battle.BattleConstants.ViewState State
    {
        get { return m_state; }
        set { m_state = value; }
    }

    /// <summary>
    /// Pause-menu state seen on the previous frame. Update compares it with the current state so
    /// engine sounds are stopped or restarted only once per change.
    /// </summary>
    private bool m_wasPaused;

    private void Awake()
    {
        // Set in Awake so other components can reach the view in their own Start, before this
        // object's Start runs.
        Instance = this;
    }

    private void Start()
    {
        // Subscriptions made here are removed in OnDestroy. Reset is subscribed next, so setup
        // only runs when the game raises a reset after this Start.
        BindToBattleInterfaces();
        m_WaypointControl.OnWayPointChanged += HandleWayPointChange;
        Game.Reset += OnBattleReset;

        m_projectiles = new InstanceManager<ProjectileScript>();
        // SetupBattle calls FinishAll on this pool, so the pool has to exist before the first
        // reset arrives.
        m_projectiles.Initialise(m_projectile, 3);
    }

    /// <summary>
    /// Runs on every reset. It restores the combat cameras and HUD that a kill cam switched off,
    /// clears per-round state, resolves which player tank and battle settings to use, and builds
    /// the player tank if none exists yet.
    /// </summary>
    private void SetupBattle()
    {
        m_TargetCamera = m_Camera.GetComponent<TargetCamera>();
        m_globalHud.IgnoreFeedbackMessage = false;

        // Same enable states that ActivateKillCam flips, put back for the new round.
        m_TargetCamera.enabled = true;
        m_camController.enabled = true;
        m_IM2TrackCamera.enabled = true;
        m_KillCamera.enabled = false;

        m_resultsScreenCamera.Reset();
        m_moveableHud.gameObject.SetActive(true);

        CurrentMissionPoint = WaypointMissionPoint.MissionPoint.None;
        FastForward = false;

        m_projectiles.FinishAll();

        // Tank choice order: the inspector override first, then any ActivePlayerTank set from
        // outside, then the current tank in the saved game data.
        if (m_PlayerTankOverride != null)
        {
            ActivePlayerTank = m_PlayerTankOverride;
        }

        if (ActivePlayerTank == null)
        {
            ActivePlayerTank = PersistentGameData.Instance.CurrentTank;
        }
        DebugUtils.Assert (ActivePlayerTank != null, "BattleView :: ActivePlayerTank is null", true);

        // Settings are fetched only while unset, so settings from a first battle stay in use
        // across later resets unless they are replaced from outside.
        if (ActiveBattleSettings == null)
        {
            ActiveBattleSettings = MissionSettings.Instance.CurrentBattleSettings;
        }
        DebugUtils.Assert (ActiveBattleSettings != null, "BattleView :: ActiveBattleSettings is null", true);

        if (m_PlayerTank == null)
        {
            // The tank is built with overrides when the settings list player tank overrides or the
            // mission is a daily assignment. For example, an empty override array on a normal
            // mission gives false.
            bool overrides = (ActiveBattleSettings.m_playerTankOverrides != null
                              && ActiveBattleSettings.m_playerTankOverrides.Length > 0)
                             || ActiveBattleSettings.LadderType == LadderData.LadderMissionType.DailyAssignment;

            m_PlayerTank = ActivePlayerTank.CreateInGameTank (overrides);

            if (m_PlayerTank != null)
            {
                // Needed for the trip wires
                m_WaypointControl.m_MainTank = m_PlayerTank.Tracks;
            }
        }

        // Each proximity shaker under the terrain is pointed at the player tank's transform, so
        // its shaking follows the player.
        var shakers = m_terrain.GetComponentsInChildren<ProximityCameraShake>();
        foreach (var shake in shakers)
        {
            shake.Tank = m_PlayerTank.transform;
        }

        if (m_PlayerTank == null)
        {
            throw new Exception ("Tank not initialised!");
        }
        SetShadowOnTankEnabled(m_PlayerTank.gameObject, true);

        // Runs after m_MainTank has been assigned above, so the route starts with the player's
        // tracks in place.
        m_WaypointControl.Init();

        // Clearing both shot timers drops any hit still pending from the previous round, so no
        // effects from an old shot play in the new one.
        m_TargetTankShotTimer = 0;
        m_PlayerShotTimer = 0;

        if (m_PlayerTank.Tracker != null)
        {
            m_PlayerTank.Tracker.Reset();
        }
    }

    /// <summary>
    /// The battle settings and tank passed in are not read here. Existing tanks and the target
    /// camera are reset first, then SetupBattle rebuilds the rest.
    /// </summary>
    private void OnBattleReset(BattleSettings battleSettings, Tank playerSettings)
    {
        if (m_PlayerTank != null)
        {
            m_PlayerTank.Reset();
        }

        if (m_EnemyTank != null)
        {
            m_EnemyTank.Reset();
        }

        if (m_TargetCamera != null)
        {
            m_TargetCamera.Reset();
        }

        SetupBattle();
        // Stops a 4-second ending countdown left from the previous round, so it can't end the new
        // battle.
        m_EndingTimer = 0;
    }

    /// <summary>
    /// Swaps in a new enemy tank built from ActiveEnemyTank. It then wires the player turret, the
    /// optional aim target, the target camera and the enemy turret to the two tanks.
    /// </summary>
    private void SetupTarget()
    {
        if (m_EnemyTank != null)
        {
            Destroy (m_EnemyTank.gameObject);
            m_EnemyTank = null;
        }

        // The block above always leaves m_EnemyTank null, so a new enemy is built on every call.
        if (m_EnemyTank == null)
        {
            DebugUtils.Assert (ActiveEnemyTank != null, "BattleView :: ActiveEnemyTank is null", true);
            m_EnemyTank = ActiveEnemyTank.CreateInGameTank (true);

            if (Game.AimTarget != null)
            {
                IM2_AimTarget target = Game.AimTarget.GetComponent<IM2_AimTarget>();
                target.Target = m_EnemyTank.transform;
            }

            // The player turret is always aimed at the enemy. The enemy turret is only wired back
            // when the enemy model has one.
            m_PlayerTank.Turret.Target = m_EnemyTank.gameObject;
            m_TargetCamera.m_Tank = m_PlayerTank.transform;
            m_TargetCamera.m_Target = m_EnemyTank.transform;
            if (m_EnemyTank.Turret != null)
            {
                m_EnemyTank.Turret.Target = m_PlayerTank.gameObject;
            }
        }

        SetShadowOnTankEnabled(m_EnemyTank.gameObject, true);
    }

    private void BindToBattleInterfaces()
    {
        Game.OnStateChange += OnBattleStateChange;

        Game.OnShotFired += OnShotFired;
    }

    /// <summary>
    /// Picks the target scale from FastForward. During PreLock it ramps toward that scale; in any
    /// other state it jumps there at once. Because the target is always 1 or the max, the clamp
    /// stops the ramp exactly on it. For example, at 3.22 with a 0.06 step up, the scale becomes
    /// 3.25 and then matches the target.
    /// </summary>
    private void UpdateTimeScale()
    {
        // Fastforwards time
        if (FastForward)
        {
            m_FastforwardTargetSpeed = m_FastforwardSpeedMax;
        }
        else
        {
            m_FastforwardTargetSpeed = 1f;
        }

        float current = Time.timeScale;
        if (current != m_FastforwardTargetSpeed)
        {
            if (Game.State == Battle.BattleConstants.BattleState.PreLock)
            {
                float delta = Time.deltaTime * m_FastforwardSpeedRate;

                if (current > m_FastforwardTargetSpeed)
                {
                    // Ramping down uses the same step size. For example, 3.25 with a 0.06 step
                    // goes to 3.19, and the clamp floors it at 1.
                    delta = -delta;
                }

                Time.timeScale = Mathf.Clamp (current + delta, 1f, m_FastforwardSpeedMax);
            }
            else
            {
                Time.timeScale = m_FastforwardTargetSpeed;
            }
        }
    }

    /// <summary>
    /// Reads the optional marker components under the newly reached waypoint and applies each one
    /// it finds. A waypoint can carry any mix of camera modifier, fixed cut, enemy spawn, aim
    /// setting and mission point.
    /// </summary>
    private void HandleWayPointChange()
    {
        var waypointObj = m_WaypointControl.CurrentWaypointObject;
        if (waypointObj == null)
            return;

        var cameraModifiers = waypointObj.GetComponentInChildren<TargetCameraModifier>();
        if (cameraModifiers != null)
        {
            m_TargetCamera.Modify (cameraModifiers);
        }

        var cameraCut = waypointObj.GetComponentInChildren<TargetCameraFixedCut>();
        if (cameraCut != null)
        {
            m_TargetCamera.SetFixed (cameraCut);
        }

        var spawn = waypointObj.GetComponentInChildren<SpawnEnemy>();
        if (spawn != null)
        {
            // SetupTarget must come first. It destroys and rebuilds the enemy, so the position and
            // rotation are applied to the new object.
            SetupTarget();
            m_EnemyTank.transform.position = spawn.SpawnLocation.position;
            m_EnemyTank.transform.rotation = spawn.SpawnLocation.rotation;

            m_TargetWaypointController = spawn.WaypointController;
            // The enemy route is started only when the new tank has tracks. The turret is set
            // loose whenever a route exists, even without tracks.
            if (m_TargetWaypointController != null)
            {
                var tc = m_EnemyTank.Tracks;
                if (tc != null)
                {
                    m_TargetWaypointController.m_MainTank = tc;
                    m_TargetWaypointController.Init();
                }

                if (m_EnemyTank.Turret != null)
                {
                    m_EnemyTank.Turret.LooseTurret = true;
                }
            }
        }

        var aimAt = waypointObj.GetComponentInChildren<WaypointAimAtEnemy>();
        if (aimAt != null)
        {
            m_PlayerTank.Turret.AimAtTarget = aimAt.AimingAtTarget;
        }

        var missionPoint = waypointObj.GetComponentInChildren<WaypointMissionPoint>();
        if (missionPoint != null)
        {
            CurrentMissionPoint = missionPoint.Point;
        }
    }

    /// <summary>
    /// Time.timeScale is global, so it is put back to 1 here to keep a fast-forward ramp from
    /// carrying over after this view is gone. Engine and ending sounds are stopped by name.
    /// </summary>
    private void OnDestroy()
    {
        if (Game != null)
        {
            Game.OnStateChange -= OnBattleStateChange;

            Game.OnShotFired -= OnShotFired;
            Game.Reset -= OnBattleReset;
        }

        m_WaypointControl.OnWayPointChanged -= HandleWayPointChange;

        StopGlobalSound ("EnemyTankDown");
        StopGlobalSound ("PlayerLoss");
        if (ActivePlayerTank != null)
            StopTankSound (ActivePlayerTank.EngineSFXName);
        if (ActiveEnemyTank != null)
            StopTargetSound (ActiveEnemyTank.EngineSFXName);

        if (Time.timeScale != 1f)
        {
            Time.timeScale = 1f;
        }

        if (m_EnemyTank != null)
        {
            Destroy (m_EnemyTank);
        }

        if (m_PlayerTank != null)
        {
            Destroy (m_PlayerTank);
        }
    }

    private void Update()
    {
        // Keeps FastForward equal to the game's flag, whichever way it differs.
        if (Game.IsFastForwarding && !FastForward)
        {
            FastForward = true;
        }

        if (!Game.IsFastForwarding && FastForward)
        {
            FastForward = false;
        }

        // Stop sound on pause, restart sound on unpause
        if (!m_wasPaused && m_globalHud.IsPauseMenuShowing)
        {
            m_wasPaused = m_globalHud.IsPauseMenuShowing;
            StopTargetSound (ActiveEnemyTank.EngineSFXName);
            StopTankSound (ActivePlayerTank.EngineSFXName);
        }
        else if (m_wasPaused && !m_globalHud.IsPauseMenuShowing)
        {
            m_wasPaused = m_globalHud.IsPauseMenuShowing;
            if (m_EnemyTank != null)
                PlayTargetSound (ActiveEnemyTank.EngineSFXName);
            PlayTankSound (ActivePlayerTank.EngineSFXName);
        }

        if (!Game.IsStopped)
        {
            UpdateTimeScale();
        }

        // Determine if enemy tank is on screen
        if (m_EnemyTank != null)
        {
            Vector3 pos = m_EnemyTank.transform.position;
            pos.y += 1.5f;
            pos = Utilities.SafeWorldToScreenPoint(m_Camera, pos);

            if (pos.x >= 0 && pos.x <= Screen.width
                && pos.y >= 0 && pos.y <= Screen.height
                && Utilities.IsInFrontOfCameraPlane(m_Camera, m_EnemyTank.transform.position))
            {
                Game.TargetTankUnit.ScreenPos = pos;
                Game.TargetTankUnit.IsOnScreen = true;
            }
            else
            {
                Game.TargetTankUnit.IsOnScreen = false;
            }
        }

        // Holds the player tank only at the WaitForBattleFinish mission point. The PreLock and
        // Victory cases below then force HoldTank back to false, so in those states the tank
        // always moves.
        m_WaypointControl.HoldTank = (CurrentMissionPoint == WaypointMissionPoint.MissionPoint.WaitForBattleFinish);

        // Counts down scaled time. For example, a 4-second timer with 0.02 s frames calls
        // EndBattle once, on the frame it first reaches zero or below. After that the timer stays
        // at or below zero, so this path does not call it again.
        if (m_EndingTimer > 0f)
        {
            m_EndingTimer -= Time.deltaTime;

            if (m_EndingTimer <= 0f)
            {
                EndBattle (false);
            }
        }

        switch (Game.State)
        {
        case Battle.BattleConstants.BattleState.PreLock:
        {
            // Reaching the StartAim mission point during PreLock ends the cutscene. This repeats
            // every frame while both hold.
            if (CurrentMissionPoint == WaypointMissionPoint.MissionPoint.StartAim)
            {
                StopCutscene();
            }

            m_WaypointControl.HoldTank = false;
        }
        break;
        case Battle.BattleConstants.BattleState.Combat:
        {
            UpdateCombat();
        }
        break;
        case Battle.BattleConstants.BattleState.Victory:
        {
            // Victory can end the battle before the 4-second timer runs out, as soon as the
            // player's route has no next waypoint.
            if (m_WaypointControl.NextWaypoint == null)
            {
                EndBattle (false);
            }

            m_WaypointControl.HoldTank = false;
        }
        break;
        }

        Game.IsTurretLockedOn = IsTurretLockedOn;
    }

    /// <summary>
    /// Writes the player tank's travelled distance into the statistics before asking the game to
    /// end. The master audio is stopped only when EndGame reports true.
    /// </summary>
    public void EndBattle(bool playerQuit)
    {
        if (BattleGameAB.Instance != null)
        {
            BattleGameAB.Instance.Statistics.PlayerDistance = m_PlayerTank.Tracker.Distance;
        }

        if (Game.EndGame (playerQuit))
        {
            AudioManager.StopSound ("MASTER");
        }
    }

    /// <summary>
    /// Called only in the Combat state, so pending shot timers count down only during combat.
    /// </summary>
    private void UpdateCombat()
    {
        ProcessPlayerShots();
        ProcessEnemyShots();
    }

    #region Player Hit Handling

    /// <summary>
    /// Seconds until the player's current shell lands. The same 0.5 is passed to FireShell as the
    /// flight time, so the impact effects below line up with the shell's arrival.
    /// </summary>
    float m_PlayerShotTimer;
    Battle.BattleConstants.ShotDetails m_playerShotDetails;

    /// <summary>
    /// When the timer first drops to zero or below, it reports the hit to the game and plays hit or
    /// miss effects on the enemy, chosen by shot quality. It then pushes the enemy and adds smoke
    /// when the enemy is badly damaged.
    /// </summary>
    private void ProcessPlayerShots()
    {
        if (m_PlayerShotTimer > 0f)
        {
            m_PlayerShotTimer -= Time.deltaTime;

            if (m_PlayerShotTimer <= 0f)
            {
                // The shooting unit is passed in, so the game is told the player's shot has
                // landed.
                Game.ShotHit (Game.PlayerTankUnit);

                if (m_playerShotDetails.Quality != Battle.BattleConstants.ShotQuality.Miss)
                {
                    // Player hit the target
                    if (m_playerShotDetails.Quality == Battle.BattleConstants.ShotQuality.Poor)
                    {
                        // The player tank's position is passed to each hit effect, which is the
                        // point the shot came from.
                        m_EnemyTank.Particles.PlayHitTankPoor (m_PlayerTank.transform.position);
                    }
                    else if (m_playerShotDetails.Quality == Battle.BattleConstants.ShotQuality.Good)
                    {
                        m_EnemyTank.Particles.PlayHitTankGood (m_PlayerTank.transform.position);
                    }
                    else if (m_playerShotDetails.Quality == Battle.BattleConstants.ShotQuality.Perfect)
                    {
                        m_EnemyTank.Particles.PlayHitTankPerfect (m_PlayerTank.transform.position);
                    }

                    PlayTargetSound ("PlayerTankHit");
                    m_battleLevel.ReactToExplosion (m_PlayerTank.transform.position);
                }
                else
                {
                    // Player missed
                    m_EnemyTank.Particles.PlayHitGround();
                    PlayTargetSound ("EnemyTankGetsMissed");
                }

                // Physics
                if (Game.TargetTankUnit.Health >= 0f)
                {
                    m_EnemyTank.rigidbody.AddForceAtPosition (
                        (m_EnemyTank.transform.position - m_PlayerTank.transform.position).normalized * 150000f,
                        m_EnemyTank.transform.position + Vector3.up * 2, ForceMode.Impulse);
                }

                // Damage FX
                if (Game.TargetTankUnit.Health < Game.TargetTankUnit.MaxHealth / 2f)
                {
                    m_EnemyTank.Particles.PlayDamageSmoke();
                }
            }
        }
    }

    #endregion
    #region Target Tank Hit Handling

    float m_TargetTankShotTimer;
    Battle.BattleConstants.ShotDetails m_targetShotDetails;

    /// <summary>
    /// Mirror of ProcessPlayerShots for the enemy's shell. On a hit it also shakes the world and UI
    /// cameras, and it updates the damage overlay from the player's remaining health share.
    /// </summary>
    private void ProcessEnemyShots()
    {
        if (m_TargetTankShotTimer > 0f)
        {
            m_TargetTankShotTimer -= Time.deltaTime;

            if (m_TargetTankShotTimer <= 0f)
            {
                Game.ShotHit (Game.TargetTankUnit);

                if (m_targetShotDetails.Quality != Battle.BattleConstants.ShotQuality.Miss)
                {
                    // Target hit player
                    m_CameraShakerTankHit.Shake();
                    m_UICameraShakerTankHit.Shake();

                    PlayTankSound ("EnemyTankHitsPlayer");

                    if (m_targetShotDetails.Quality == Battle.BattleConstants.ShotQuality.Poor)
                    {
                        m_PlayerTank.Particles.PlayHitTankPoor (m_EnemyTank.transform.position);
                    }
                    else if (m_targetShotDetails.Quality == Battle.BattleConstants.ShotQuality.Good)
                    {
                        m_PlayerTank.Particles.PlayHitTankGood (m_EnemyTank.transform.position);
                    }
                    else if (m_targetShotDetails.Quality == Battle.BattleConstants.ShotQuality.Perfect)
                    {
                        m_PlayerTank.Particles.PlayHitTankPerfect (m_EnemyTank.transform.position);
                    }

                    m_battleLevel.ReactToExplosion (m_PlayerTank.transform.position);

                    // Change UI graphic when health is below 50%
                    float percent = Game.PlayerTankUnit.Health / Game.PlayerTankUnit.MaxHealth;
                    if (percent < 0.5f && percent > 0f)
                    {
                        m_PlayerTank.Particles.PlayDamageSmoke();
                        if (!m_KillCamera.enabled)
                        {
                            m_fxAnimator.SetTankDamage (Mathf.Clamp (percent, 0f, 1f));
                        }
                    }

                    // Physics
                    if (percent > 0 && !m_KillCamera.enabled)
                    {
                        m_fxAnimator.TankHit();
                        m_PlayerTank.rigidbody.AddForceAtPosition (
                            (m_PlayerTank.transform.position - m_EnemyTank.transform.position).normalized * 150000f,
                            m_PlayerTank.transform.position + Vector3.up * 2, ForceMode.Impulse);
                    }
                }
                else
                {
                    m_PlayerTank.Particles.PlayHitGround();
                    PlayTankSound ("EnemyTankMissesPlayer");
                }
            }
        }
    }

    #endregion

    /// <summary>
    /// Swaps to the kill camera. It turns off the tracking cameras and the moveable HUD, and tells
    /// the global HUD to ignore feedback messages. The current view is captured with SetFrame
    /// first, so the curve transition to the kill camera (Time 6, UseRealtime set) starts from the
    /// pose the player was seeing.
    /// </summary>
    private void ActivateKillCam (GameObject winner, GameObject loser)
    {
        m_TargetCamera.enabled = false;
        m_IM2TrackCamera.enabled = false;
        m_moveableHud.gameObject.SetActive (false);
        m_globalHud.IgnoreFeedbackMessage = true;

        m_KillCamera.PlayerTank = winner;
        m_KillCamera.TargetTank = loser;

        m_KillCamera.ResetTimeScaleTimer();
        m_KillCamera.ChooseRandomView();

        m_KillCamera.enabled = true;
        m_camController.enabled = true;
        m_camController.SetFrame (CameraFrame.CreateFromCamera (m_Camera));
        m_camController.SetFrameProvider (m_KillCamera, new CameraController.Transition()
        {
            Method = CameraController.Transition.TransitionMethod.Curve,
            UseRealtime = true,
            Time = 6f,
            Curve = m_KillCamera.TransitionCurve
        });

        m_fxAnimator.Reset();

        if (OnKillCam != null)
        {
            OnKillCam (winner, loser);
        }
    }

    /// <summary>
    /// Reacts once to each battle state change. Each state sets its own camera provider, sounds,
    /// music and effects. Victory and Defeat only start the 4-second countdown that Update turns
    /// into EndBattle.
    /// </summary>
    private void OnBattleStateChange(Battle.BattleConstants.BattleState newState)
    {
        lastState = newState;

        switch (newState)
        {
        case Battle.BattleConstants.BattleState.PreLock:
        {
            // The next round starts in the cutscene view state. End-of-battle sounds are stopped,
            // and engine loops restart for the tanks that are set.
            m_camController.SetFrameProvider (m_TargetCamera);

            State = Battle.BattleConstants.ViewState.CutScene;
            Game.IsInCutscene = true;

            StopGlobalSound ("EnemyTankDown");
            StopGlobalSound ("PlayerLoss");

            if (ActivePlayerTank != null)
                PlayTankSound (ActivePlayerTank.EngineSFXName);
            if (ActiveEnemyTank != null)
                PlayTargetSound (ActiveEnemyTank.EngineSFXName);

            // Music changes happen when no profile exists or music is enabled.
            if (PlayerProfile.Instance == null || PlayerProfile.Instance.MusicEnabled)
            {
                StopMusic ("WinMusic");
                StopMusic ("LoseMusic");
                PlayMusic ("IntroMusic");
            }

            m_fxAnimator.Reset();

            break;
        }
        case Battle.BattleConstants.BattleState.Locking:
        {
            m_camController.SetFrameProvider (m_IM2TrackCamera, new CameraController.Transition()
            {
                Method = CameraController.Transition.TransitionMethod.Delay,
                Time = 2f
            });

            // Clearing the game flag is enough: Update copies it into FastForward on the next
            // frame, and the time scale then returns to 1.
            Game.IsFastForwarding = false;

            break;
        }
        case Battle.BattleConstants.BattleState.LockingResult:
        {
            // Switches back only when another provider is active, so a repeated LockingResult does
            // not restart a transition.
            if (m_camController.CurrentFrameProvider != m_TargetCamera)
            {
                m_camController.SetFrameProvider (m_TargetCamera, new CameraController.Transition()
                {
                    Method = CameraController.Transition.TransitionMethod.Delay,
                    Time = 2f
                });
            }

            break;
        }
        case Battle.BattleConstants.BattleState.PlayerDead:
        {
            PlayTankSound ("PlayerLoss");
            StopTankSound (ActivePlayerTank.EngineSFXName);

            // Stops the player's route so the destroyed tank stays where it was hit. The
            // destruction direction points away from the enemy.
            m_WaypointControl.HoldTank = true;

            m_PlayerTank.Particles.PlayDestroyTank();
            m_PlayerTank.Destruction.ShowDestruction (m_PlayerTank.transform.position - m_EnemyTank.transform.position);

            m_fxAnimator.TankDestroyed();

            break;
        }
        case Battle.BattleConstants.BattleState.TargetDead:
        {
            PlayTargetSound ("EnemyTankDown");
            StopTargetSound (ActiveEnemyTank.EngineSFXName);

            m_EnemyTank.Particles.PlayDestroyTank();
            m_EnemyTank.Destruction.ShowDestruction (m_EnemyTank.transform.position - m_PlayerTank.transform.position);

            m_fxAnimator.TankDestroyed();

            // Stops the enemy's route when one exists and clears the enemy turret's target, so the
            // wreck no longer moves or aims.
            if (m_TargetWaypointController != null)
            {
                m_TargetWaypointController.HoldTank = true;
            }

            if (m_EnemyTank.Turret != null)
            {
                m_EnemyTank.Turret.m_Target = null;
            }

            break;
        }
        case Battle.BattleConstants.BattleState.Victory:
        {
            if (PlayerProfile.Instance == null || PlayerProfile.Instance.MusicEnabled)
            {
                PlayMusic ("WinMusic");
                // This UI sound, like the one under Defeat, sits inside the music check and is
                // skipped when music is off.
                PlayTargetSound ("UI/UI_KillHitEnemy");
            }

            m_EndingTimer = 4f;

            break;
        }
        case Battle.BattleConstants.BattleState.Defeat:
        {
            if (PlayerProfile.Instance == null || PlayerProfile.Instance.MusicEnabled)
            {
                PlayMusic ("LoseMusic");
                PlayTankSound ("UI/UI_KillHitPlayer");
            }

            m_EndingTimer = 4f;

            break;
        }
        case Battle.BattleConstants.BattleState.PostGame:
        {
            // The kill camera is turned off before the results screen camera is shown around the
            // player tank.
            m_KillCamera.enabled = false;

            m_resultsScreenCamera.PlayerTank = m_PlayerTank.gameObject;
            m_resultsScreenCamera.Show();
            break;
        }
        }
    }

    #region Tank/Sound Methods

    /// <summary>
    /// The Play helpers attach sounds to a tank object, or play them with no object for global
    /// sounds.
    /// </summary>
    private void PlayTargetSound(string sound)
    {
        AudioManager.PlaySound (sound, m_EnemyTank.gameObject);
    }

    private void PlayTankSound(string sound)
    {
        AudioManager.PlaySound (sound, m_PlayerTank.gameObject);
    }

    private void PlayGlobalSound(string sound)
    {
        AudioManager.PlaySound (sound);
    }

    private void PlayMusic(string music)
    {
        AudioManager.PlayMusic (music);
    }

    /// <summary>
    /// All the Stop helpers pass only the sound name to AudioManager, so which tank they are named
    /// for does not affect what is stopped.
    /// </summary>
    private void StopTargetSound(string sound)
    {
        AudioManager.StopSound (sound);
    }

    private void StopTankSound(string sound)
    {
        AudioManager.StopSound (sound);
    }

    private void StopGlobalSound(string sound)
    {
        AudioManager.StopSound (sound);
    }

    private void StopMusic(string music)
    {
        AudioManager.StopMusic (music);
    }

    #endregion

    /// <summary>
    /// False when there is no player tank or turret. Update copies this into the game each frame.
    /// </summary>
    public bool IsTurretLockedOn
    {
        get
        {
            if (m_PlayerTank != null && m_PlayerTank.Turret != null)
            {
                return m_PlayerTank.Turret.IsOnTarget;
            }

            return false;
        }
    }

    private void SetShadowOnTankEnabled(GameObject tankObject, bool isEnabled)
    {
        if (tankObject != null)
        {
            var shadow = tankObject.GetComponentInChildren<ProjectShadow>();
            if (shadow != null)
            {
                shadow.enabled = isEnabled;
            }
        }
    }

    /// <summary>
    /// Routes a shot by comparing the shooter with the game's two units. A shooter that matches
    /// neither is ignored.
    /// </summary>
    private void OnShotFired(BattleMechanic firingTank, Battle.BattleConstants.ShotDetails details)
    {
        if (firingTank == Game.PlayerTankUnit)
        {
            OnPlayerTankFired (firingTank, details);
        }
        else if (firingTank == Game.TargetTankUnit)
        {
            OnEnemyTankFired (firingTank, details);
        }
    }

    /// <summary>
    /// Stores the details and starts the 0.5-second impact timer before the kill check, because
    /// WillThisShotKillTarget receives both pending timers. A kill shot starts the kill cam instead
    /// of the gun shake. The shell is launched with the same 0.5 flight time.
    /// </summary>
    private void OnPlayerTankFired(BattleMechanic firingTank, Battle.BattleConstants.ShotDetails details)
    {
        m_playerShotDetails = details;
        m_PlayerShotTimer = 0.5f;


        PlayTankSound ("PlayerTankFireGun");

        m_PlayerTank.Turret.Shoot();
        m_PlayerTank.Particles.PlayMainGun();
        m_battleLevel.ReactToExplosion (m_PlayerTank.transform.position);

        if (Game.WillThisShotKillTarget (m_PlayerShotTimer, m_TargetTankShotTimer))
        {
            PlayTankSound ("UI/UI_KillShotPlayer");
            ActivateKillCam (m_PlayerTank.gameObject, m_EnemyTank.gameObject);
        }
        else
        {
            // Don't shake the camera if we are about to kill the target
            m_CameraShakerFireGun.Shake();
            if (!m_KillCamera.enabled)
            {
                m_fxAnimator.TankFired();
            }
        }

        m_battleLevel.ReactToExplosion (m_PlayerTank.transform.position);
        FireShell (m_PlayerTank, m_EnemyTank, details, m_PlayerShotTimer);
    }


    private void OnEnemyTankFired(BattleMechanic firingTank, Battle.BattleConstants.ShotDetails details)
    {
        m_targetShotDetails = details;
        m_TargetTankShotTimer = 0.5f;

        // The fire sound is played on the player tank's object, with a separate clip sound on the
        // enemy.
        PlayTargetSound ("clip");
        PlayTankSound ("EnemyTankFire");

        m_EnemyTank.Particles.PlayMainGun();
        m_battleLevel.ReactToExplosion (m_EnemyTank.transform.position);

        // Kill camera when target tank is about to fire a kill shot
        if (details.Quality != Battle.BattleConstants.ShotQuality.Miss
            && Game.WillThisShotKillPlayer (m_PlayerShotTimer, m_TargetTankShotTimer))
        {
            ActivateKillCam (m_EnemyTank.gameObject, m_PlayerTank.gameObject);
            PlayTargetSound ("UI/UI_KillShotEnemy");
        }

        FireShell (m_EnemyTank, m_PlayerTank, details, m_TargetTankShotTimer);
    }

    /// <summary>
    /// Takes a pooled shell and, when one is free, launches it from the barrel end (or the tank
    /// origin if there is no turret). A miss flies to the target's cached ground-hit effect and a
    /// hit flies to 1.75 units above the target's origin, both over the given time. When the pool
    /// gives no instance, no shell is shown, but the hit timers still apply the effects.
    /// </summary>
    private void FireShell(TankObject fromTank, TankObject toTank, Battle.BattleConstants.ShotDetails details, float time)
    {
        ProjectileScript instance = m_projectiles.GetInstance();
        if ( instance != null )
        {
            instance.Owner = m_projectiles;
            instance.gameObject.SetActive(true);
            instance.Details = details.Clone() as Battle.BattleConstants.ShotDetails;

            if (fromTank.Turret != null)
            {
                instance.transform.position = fromTank.Turret.GetBarrelEnd();
            }
            else
            {
                instance.transform.position = fromTank.transform.position;
            }
            if (details.Quality == Battle.BattleConstants.ShotQuality.Miss)
            {
                // The Fire call is skipped when the target has no cached ground-hit container.
                PlayParticles.FXContainer ground = toTank.Particles.CachePlayHitGround();
                if (ground != null)
                {
                    instance.Fire( ground.Particles, time );
                }
            }
            else
            {
                instance.Fire(toTank.gameObject, toTank.transform.position + Vector3.up * 1.75f, time);
            }
        }
    }

    /// <summary>
    /// Public pair that keeps this view's state and the game's cutscene flag in step. Update calls
    /// StopCutscene when PreLock reaches the StartAim mission point.
    /// </summary>
    public void StartCutscene()
    {
        State = Battle.BattleConstants.ViewState.CutScene;
        Game.IsInCutscene = true;
    }

    public void StopCutscene()
    {
        State = Battle.BattleConstants.ViewState.Combat;
        Game.IsInCutscene = false;
    }
} //BattleView
