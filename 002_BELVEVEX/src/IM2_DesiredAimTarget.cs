/*
 * Moves the world point the player's turret aims at through the battle states and scores how well
 * the turret lines up with the enemy. In PreLock it makes itself the TurretControl target and sits
 * at a false target turned sideways from the enemy. During Locking a held touch places it from the
 * finger, and RateLockOn compares the barrel's projected aim with the enemy on screen to raise
 * LockOnScore until LockedOn. From LockingResult on it follows the enemy. Each Update ends by
 * caching its screen position, and the turret controller is fetched from the player tank and
 * cached.
 */
using UnityEngine;
using System;
using Battle;

public class IM2_DesiredAimTarget : IM2_AimTarget
{
	[SerializeField]BattleView m_view;
    [SerializeField]Camera m_gameCamera;
	
	Vector3 m_screenPosition = new Vector3();
    float m_radius = 50f;
    Vector3 m_targetOffet = new Vector3(0f, 1.5f, 0f);
    Vector3 m_screenAimOffset = new Vector3(0f, 50, 0f);
    Quaternion m_rotation;
    TurretControl m_playerTurret;
    BattleSettings m_currentBattleSettings;
    DeviceMetaData m_deviceMeta;

	public Vector3 ScreenPosition
	{
		get
		{
			return m_screenPosition;
		}
		private set
		{
			m_screenPosition = value;
		}
	}

    public Vector3 TargetPosition
    {
        get
        {
			// The aim point is 1.5 units above the enemy tank's origin.
			return m_view.EnemyTankObject.transform.position + m_targetOffet;
        }
    }

    public int TargetSide
    {
        get
        {
			// Returns 0 while the target is horizontally on screen or a reference is missing; off
			// screen, the sign of its camera-space x picks -1 for left or 1 for right.
			if(m_view != null && m_view.EnemyTankObject != null && m_gameCamera != null)
			{
                Vector3 targetCamPosition = m_gameCamera.transform.InverseTransformPoint(TargetPosition);
	            Vector3 screenPos = Utilities.SafeWorldToScreenPoint(m_gameCamera, TargetPosition);

	            if(screenPos.x < 0 || screenPos.x > Screen.width)
	            {
                    if (targetCamPosition.x < 0)
	                {
	                    return -1;
	                }
	                else
	                {
	                    return 1;
	                }
	            }
			}

            return 0;
        }
    }

    public bool HadUserInput;

    private TurretControl TurretController
    {
        get
        {
            // Returns null until the player tank exists, then keeps the first controller found.
            if (m_playerTurret != null)
            {
                return m_playerTurret;
            }

            if (m_view != null &&
                m_view.PlayerTankObject != null)
            {
                m_playerTurret = m_view.PlayerTankObject.GetComponent<TurretControl>();
                return m_playerTurret;
            }

            return null;
        }
    }

    IM2_TargetParams TargetParams
    {
        get
        {
            // Read from the active player tank on each access, so a tank change takes effect at
            // once.
            return m_game.ActivePlayerTank.TargetParams;
        }
    }

    void Start()
    {
        m_game = BattleGameAB.Instance;
        m_game.OnStateChange += HandleM_battleStateOnStateChange;

        if (m_gameCamera == null)
        {
            m_gameCamera = Camera.main;
        }

        if (m_currentBattleSettings == null &&
             MissionSettings.Instance != null)
        {
            m_currentBattleSettings = MissionSettings.Instance.CurrentBattleSettings;
        }

		// Starts at screen centre; integer division truncates, so a width of 1081 gives 540.
		ScreenPosition = new Vector3((float)(Screen.width / 2), (float)(Screen.height / 2), 0.0f);

        if (PersistentGameData.Instance != null)
        {
            m_deviceMeta = PersistentGameData.Instance.GetCurrentDeviceMetaData();
        }
    }

    void OnDestroy()
    {
		if(m_game != null)
		{
			m_game.OnStateChange -= HandleM_battleStateOnStateChange;
		}
    }

    void HandleM_battleStateOnStateChange(BattleConstants.BattleState nextState)
    {
        switch (nextState)
        {
            case BattleConstants.BattleState.Locking:
            
                // Locking starts with the fast turret speed, 0.999 accuracy and a loose, unlocked
                // turret, and clears HadUserInput so it reflects only touches made during this
                // phase.
                if (TurretController != null)
                {
                    TurretController.TurretSpeed = TargetParams.FastTurretSpeed;
                }
                TurretController.LockOnAccuracy = 0.999f;
                TurretController.LooseTurret = true;
                TurretController.HasLockedOn = false;
                HadUserInput = false;

                break;
            case BattleConstants.BattleState.LockingResult:

                TrackTarget();

                break;
        }
    }

    void Update()
    {
        switch (m_game.State)
        {

            case BattleConstants.BattleState.Idle:

                LockOnScore = 0f;
                if (TurretController != null)
                {
                    TurretController.AimAtTarget = false;
                }
                break;
            case BattleConstants.BattleState.PreLock:

                if (TurretController != null)
                {
                    TurretController.Target = gameObject;
                    TurretController.AimAtTarget = true;
                }

                if (m_view.EnemyTankObject != null)
                {
                    // Until the player steers, the turret aims at an offset point rather than at
                    // the enemy.
                    transform.position = GetFalseTarget();
                }
                LockedOn = false;
                LockOnScore = 0f;
                break;
            case BattleConstants.BattleState.Locking:

                m_tapTimer += Time.deltaTime;                

                TurretController.AimAtTarget = true;

                // Finger steering happens only while a touch is held and the game is not stopped.
                if (m_input.TouchDown && m_game.IsStopped == false)
                {                  
                    HadUserInput = true;
                    UpdateFingerTargetPosition(Input.mousePosition);
                }

                // Quality is 0 without a held touch, so the score grows only while touching;
                // quality 0.5, fill speed 2 per second and a 0.1 s frame add 0.1. Quality is never
                // negative, so the clamped score never falls here and LockedOn stays set once
                // reached.
                LockQuality = m_input.TouchDown == true ? RateLockOn() : 0f;
                LockOnScore += LockQuality * 1f * Time.deltaTime * m_game.ActivePlayerTank.LockFillSpeedPerSecondOnFull;
                LockOnScore = Mathf.Clamp01(LockOnScore);
                if (LockOnScore >= 1f)
                {
                    LockedOn = true;
                }
		
                // The turret counts as locked only while quality exceeds 0.8, so this flag can
                // change from frame to frame.
                TurretController.HasLockedOn = LockQuality > 0.8f ? true : false;

                break;
            case BattleConstants.BattleState.LockingResult:
            case BattleConstants.BattleState.PreCombat:
            case BattleConstants.BattleState.Combat:
            case BattleConstants.BattleState.PlayerDead:
            case BattleConstants.BattleState.TargetDead:
            case BattleConstants.BattleState.Victory:
            case BattleConstants.BattleState.Defeat:

                // From LockingResult on, input is dropped and the point follows the enemy every
                // frame.
                HadUserInput = false;
                TrackTarget();

                break;
        }

        // Replaces the finger-derived value set in UpdateFingerTargetPosition with the projection
        // of the final world position, which differs after the 45-degree clamp.
        m_screenPosition = Utilities.SafeWorldToScreenPoint(m_gameCamera,transform.position);
    }

    private void TrackTarget()
    {    
        // Only a locked-on turret is set to speed 90; otherwise the speed set earlier stays.
        if(TurretController.HasLockedOn)
        {
            TurretController.TurretSpeed = 90f;
        }        

        transform.position = TargetPosition;
    }

    public Vector3 GetTurretTarget()
    {        
        TurretControl tc = TurretController;
        // Extends the barrel's unprojected forward to the enemy's distance, giving the world point
        // the turret currently aims at at that range.
        Vector3 forward = TurretController.Barrel.transform.position+ tc.UnprojectedForward * GetEnemyDistance();
        return forward;
    }

    float GetEnemyDistance()
    {
		return (m_view.EnemyTankObject.transform.position - this.TurretController.Barrel.transform.position).magnitude;
    }

    public float RateLockOn()
    {
        Vector3 turretTargetPos = GetTurretTarget();
        Vector3 turretTargetScreenPos = Utilities.SafeWorldToScreenPoint(m_gameCamera, turretTargetPos);
        Vector3 targetScreenPos = Utilities.SafeWorldToScreenPoint(m_gameCamera, TargetPosition);

        Vector3 deltaFromTarget = turretTargetScreenPos - targetScreenPos;

        // Each axis scores 1 at zero screen offset and 0 at or beyond the target size; an offset
        // of (20, 10) px with sizes 40 gives 0.5 and 0.75, and the smaller, 0.5, is returned.
        float horizontalLockVal = 1f - Mathf.Clamp01(Mathf.Abs(deltaFromTarget.x) / TargetParams.HorizontalTargetSize);
        float verticalLockVal = 1f - Mathf.Clamp01(Mathf.Abs(deltaFromTarget.y) / TargetParams.VerticalTargetSize);
        
        return Mathf.Min(horizontalLockVal, verticalLockVal);
    }

    Vector3 GetFalseTarget()
    {
        // Rotates the barrel-to-target direction about world up by the battle settings' angle, or
        // the tank params' angle when there are no settings, then adds the barrel back; a target
        // 10 units ahead with 40 degrees gives a point 10 units away, 40 degrees aside. Without a
        // barrel the target position itself is rotated about the world origin.
        Vector3 tankDir = TargetPosition;
        if (TurretController.Barrel != null)
        {
            tankDir = TargetPosition - TurretController.Barrel.transform.position;
        }

        if (m_currentBattleSettings != null)
        {
            tankDir = Quaternion.AngleAxis(m_currentBattleSettings.m_aimOffsetAngle, Vector3.up) * tankDir;
        }
        else
        {
            tankDir = Quaternion.AngleAxis(TargetParams.AimOffsetAngle, Vector3.up) * tankDir;
        }

        if (TurretController.Barrel != null)
        {
            tankDir += TurretController.Barrel.transform.position;
        }

        return tankDir;
    }

    private void UpdateFingerTargetPosition(Vector3 pos)
    {
        // The aim point sits 23% of screen height above the finger, about 248 px on a 1080-high
        // screen.
        m_screenAimOffset = new Vector3(0, Screen.height * 0.23f, 0);
        m_screenPosition = pos + m_screenAimOffset;
        Ray screenRay = Utilities.SafeScreenPointToRay(m_gameCamera,m_screenPosition);
        
        Vector3 camToBarrel = (this.TurretController.Barrel.transform.position - m_gameCamera.transform.position);
        float camBarDist = camToBarrel.magnitude;
        float barTarDist = GetEnemyDistance();   
        
        // Solves the camera-barrel-point triangle with the law of sines: the camera angle between
        // ray and barrel is turned into radians, the angle at the aim point comes from asin, the
        // barrel angle is what remains of pi, and the ray length then puts the point where the
        // screen ray meets a sphere around the barrel whose radius is the enemy's distance.
        float ray_TarBar = 0.017453292f * Vector3.Angle(screenRay.direction, camToBarrel.normalized);
        float camBarApex = Mathf.Sin(ray_TarBar);
        
        float   dividedApex = camBarApex / barTarDist * camBarDist;        
        float arcSine = Mathf.Asin(dividedApex);
        
        float bar_rayApex = 3.1415926535897932384626433832795f - ray_TarBar - arcSine;

        float ray_tar = barTarDist / camBarApex * Mathf.Sin(bar_rayApex);

        m_radius = ray_tar;
        Vector3 crossHairPos = screenRay.GetPoint(m_radius);
        //check if the angle from the turret is 45 deg or more, clamp to it
        Vector3 otherStuff = TargetPosition - TurretController.Turret.transform.position;
        Vector3 crossHairPosVec = crossHairPos - TurretController.Turret.transform.position;
        
        
        float crossToTarAngleFromTurret = 0.0f;
        float maxAngle = 45f;
        crossHairPosVec.y = 0;
        otherStuff.y = 0;
        crossToTarAngleFromTurret = Vector3.Angle(otherStuff, crossHairPosVec);
        
        // Directions are compared flattened from the turret; at 45 degrees or more off the enemy,
        // the point becomes the flattened enemy direction turned exactly 45 degrees toward it,
        // keeping that horizontal distance at turret height.
        if (crossToTarAngleFromTurret >= maxAngle)
        {
            Vector3 cross = Vector3.Cross(otherStuff, crossHairPosVec);
            cross.Normalize();
            crossHairPosVec = Quaternion.AngleAxis(maxAngle, cross) * otherStuff;
            crossHairPos = TurretController.Turret.transform.position + crossHairPosVec;
        }

        transform.position = crossHairPos;
    }
}
