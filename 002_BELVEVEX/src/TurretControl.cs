/*
 * Turns a turret horizontally and tilts its barrel vertically toward a target each frame, and
 * reports when the barrel points closely enough at it. Awake caches transforms and the turret's
 * starting rotation. Start finds the barrel by child name, records the barrel's starting rotation
 * and orientation, and picks either the simple or the full per-frame handler, which Update then
 * calls. The full handler carries state from one frame to the next (the parent's last rotation,
 * the last target position and the barrel's last vertical rotation). Reset and DroopBarrel rewrite
 * that state.
 */
using System;
using UnityEngine;
using Battle;

public class TurretControl : MonoBehaviour
{
    public GameObject Turret
    {
        get { return m_Turret; }
        set
        {
            m_Turret = value;
            if(m_Turret != null)
            {
                m_turretTransform = m_Turret.transform;
            }
        }
    }

    public GameObject Barrel
    {
        get { return m_barrel; }
        private set
        {
            m_barrel = value;
            if(m_barrel != null)
            {
                m_barrelTransform = m_barrel.transform;
            }
        }
    }

    /// <summary>
    /// The barrel's up axis is treated as its pointing direction, and it is flipped when Start
    /// found that axis facing away from the turret's forward.
    /// </summary>
    public Vector3 ProjectedForward
    {
        get
        {
            return m_invertForward ? -m_barrelTransform.up : m_barrelTransform.up;
        }
    }

    public Vector3 UnprojectedForward
    {
        get
        {
            // Rotates the barrel direction about the turret's right axis by the angle measured in
            // Update_complex between the aimed point and the target's last position.
            return Quaternion.AngleAxis(m_projectedToUnprojectedAngle, m_turretTransform.right)*ProjectedForward;
        }
    }

    public float TurretSpeed
    {
        get { return m_turretSpeed; }
        // Setting the horizontal speed overwrites the vertical speed too, so a different vertical
        // speed must be set afterwards.
        set { m_turretSpeed = value; m_turretVerticalSpeed = value; }
    }

    public float TurretVerticalSpeed
    {
        get { return m_turretVerticalSpeed; }
        set { m_turretVerticalSpeed = value; }
    }

    public float BarrelLength
    {
        get { return m_barrelLength; }
        set { m_barrelLength = value; }
    }

    public float LockOnAccuracy { get; set; }
    public bool LooseTurret { get; set; }
    public bool HasLockedOn { get; set; }
    public bool IsOnTarget { get { return m_onTarget; } }
    public bool AimAtTarget { set { m_Aim = value; } get { return m_Aim; } }


    Transform TurretParent { get { return m_thisTransform; } }

    public GameObject Target
    {
        get { return m_Target; }
        set
        {
            // Assigning null clears only the target object. The cached transform, look-at point
            // and aim flag keep their values, and with no target the turret aims at the stored
            // look-at point.
            m_Target = value;
            if(m_Target != null)
            {
                m_targetTransform = m_Target.transform;
                m_lookAtPos = m_targetTransform.position;
                m_Aim = true;
            }
        }
    }

    public bool UseSimple { get; set; }

    #region START_PHASE

    /// <summary>
    /// m_Turret must already be assigned through the serialized field, because its local rotation
    /// is read here.
    /// </summary>
    void Awake()
    {
        m_thisTransform = transform;
        if (m_Target != null)
        {
            m_targetTransform = m_Target.transform;
        }

        // The lock-on test compares a dot product against this value, so 0.9 means the barrel must
        // be within about 26 degrees of the aim direction.
        LockOnAccuracy = 0.9f;
        LooseTurret = false;

        m_startTurretRot = m_Turret.transform.localRotation;
        HasLockedOn = false;
    }

    // Use this for initialization
    void Start ()
    {
        // Looks for the barrel mount by name, and falls back to a second name when the first is
        // not found.
        Transform gunMounting = Utilities.FindChildNode(Turret.transform, "gun_mount_parent");
        if (gunMounting == null)
        {
           gunMounting = Utilities.FindChildNode(Turret.transform, "bone_gun_mount");
        }

        if (m_Turret != null)
        {
            m_turretTransform = m_Turret.transform;
        }

        if (gunMounting != null)
        {
            Barrel = gunMounting.gameObject;
			m_startBarrelRot = m_barrelTransform.localRotation;
        }

        if (m_Turret != null && m_barrel != null)
        {
            m_parentRotation = TurretParent.rotation;

            // The extra 90 degrees about x maps the barrel's up axis onto the forward axis. This
            // puts the stored rotation in the same frame as the LookRotation goals in
            // Update_complex, which undoes it with a −90 rotation.
            m_lastVerticalRotation = m_barrelTransform.rotation * Quaternion.Euler(90, 0, 0);

            // Barrel models whose up axis points behind the turret are flagged, so
            // ProjectedForward flips them.
            if (Vector3.Dot(Turret.transform.forward, m_barrelTransform.up) < 0)
            {
                m_invertForward = true;
            }
        }

        m_turretVerticalSpeed = m_turretSpeed;

        // The handler is chosen only here, so UseSimple has to be set before Start runs.
        if(UseSimple)
        {
            TurretHandler = Update_simple;
        }
        else
        {
            TurretHandler = Update_complex;
        }
    }

    public Vector3 GetBarrelEnd()
    {
        if(m_barrel != null)
        {
            Vector3 start = m_barrelTransform.position;
            // The barrel tip lies BarrelLength along the barrel's up axis, flipped when that axis
            // points behind the turret. Example: length 5 puts it 5 units from the barrel's pivot.
            // Without a barrel, this object's position is returned.
            if (Vector3.Dot(m_turretTransform.forward, m_barrelTransform.up) >= 0f)
            {
                return start + m_barrelLength * m_barrelTransform.up;
            }
            else
            {
                return start + m_barrelLength * -m_barrelTransform.up;
            }
        }
        else
        {
            return transform.position;
        }
    }

    /// <summary>
    /// Restores the rotations recorded at start, releases both rotation locks and the loose turret,
    /// and restores the vertical speed changed by DroopBarrel. It also clears HasLockedOn, which
    /// otherwise stays true once set.
    /// </summary>
    public void Reset()
    {
        LockHorizontalRotation = false;
        LockVerticalRotation = false;

		LooseTurret = false;
		m_turretTransform.localRotation = m_startTurretRot;
		m_parentRotation = TurretParent.rotation;
		m_turretVerticalSpeed = m_turretSpeed;
		
		if (m_barrel != null)
		{
			m_barrelTransform.localRotation = m_startBarrelRot;
			m_lastVerticalRotation = m_barrelTransform.rotation * Quaternion.Euler(90, 0, 0);
		}

        HasLockedOn = false;
    }
    #endregion START_PHASE

    void Update()
    {
        TurretHandler();
    }

    /// <summary>
    /// Does no rotation at all: every frame counts as on target and locked on.
    /// </summary>
    void Update_simple()
    {
        m_onTarget = true;

        if(m_onTarget)
        {
            HasLockedOn = true;
        }
    }

    void Update_complex()
    {
        if (m_Turret != null && m_barrel != null)
        {
            // Takes the parent's forward from last frame, flattens it onto the parent's current
            // up-plane, and rotates the turret by the turn from the current parent forward to it.
            // This cancels the parent's yaw so the loose turret keeps its world heading.
            if (LooseTurret)
            {
                // Use the delta between the last update and this one to apply rotation to the free rotating turret
                Vector3 untransformedForward = (m_parentRotation * Vector3.forward);

                // Remove normal component of forward vector
                Vector3 pNormal = TurretParent.up;
                untransformedForward -= Vector3.Dot(pNormal, untransformedForward) * pNormal;

                Quaternion projectToForward = Quaternion.FromToRotation(TurretParent.forward, untransformedForward);
                
                // rotate the turret by this delta amount
                m_turretTransform.rotation *= projectToForward;
                m_parentRotation = TurretParent.rotation;
            }

            Vector3 previousLookAtLocation = m_lookAtPos;

            // Target is PlayerTank if available, else it uses original location
            Vector3 lookAtLocation;
            // The aim point comes from the target's position stored last frame, so it trails the
            // target by one frame.
            if (m_Target != null)
            {
                // Store the new target location as our new lookat pos
                m_lookAtPos = m_targetTransform.position;

                // determine where the barrel end currently is:
                Vector3 barrelStart = GetBarrelEnd();

                // Determine where the forward would project to the target
                Vector3 projectedFwd = ProjectileScript.CalculateVelocity(barrelStart, previousLookAtLocation, 0.5f).normalized;
                
                // Dot the vector from the projected end to the target with the forward vector
                float offset = Vector3.Dot(previousLookAtLocation - barrelStart, projectedFwd);

                // offset the barrel end by the vector and set as the target
                lookAtLocation = barrelStart + projectedFwd*offset;
            }
            else
            {
                lookAtLocation = m_lookAtPos;
            }

            if (m_Aim)
            {
                // Example: if the aim direction points straight at last frame's target position,
                // the computed point equals that position and this angle is 0.
                Vector3 diff = (previousLookAtLocation - m_barrelTransform.position);
                Vector3 barrelToLookAt = (lookAtLocation - m_barrelTransform.position).normalized;

                // for dotting
                m_projectedToUnprojectedAngle = Vector3.Angle(barrelToLookAt, diff);

                // Dropping the aim point onto the plane through the turret, with the parent's up
                // as normal, gives a purely horizontal direction for the yaw.
                Plane steeringPlane = new Plane(TurretParent.up, m_turretTransform.position);
                float distFromTargetToZeroPoint = steeringPlane.GetDistanceToPoint(lookAtLocation);
                Vector3 projectedTarget = lookAtLocation - TurretParent.up * distFromTargetToZeroPoint;

                Vector3 AutoAimDir = projectedTarget - m_turretTransform.position;

                if (!LockHorizontalRotation)
                {
                    Quaternion LookRot = Quaternion.LookRotation(AutoAimDir, TurretParent.up);

                    // RotateTowards limits the turn to TurretSpeed degrees per second. No turn
                    // happens when the speed or the frame time is zero.
                    if (m_turretSpeed != 0.0f && Time.deltaTime != 0.0f)
                    {
                        m_turretTransform.rotation = Quaternion.RotateTowards(m_turretTransform.rotation, LookRot, TurretSpeed * Time.deltaTime);
                    }
                }

                if (!LockVerticalRotation)
                {
                    //ANGLE OFFSET 
                    float vAngleOffset = Vector3.Angle(AutoAimDir, barrelToLookAt);

                    // Upward pitch is capped at m_verticalAngleUpCap, 15 degrees by default.
                    if (barrelToLookAt.y >= m_turretTransform.forward.y)
                    {
                        vAngleOffset = Mathf.Clamp(vAngleOffset, 0.0f, m_verticalAngleUpCap);
                    }
                    else
                    {
                        vAngleOffset = -vAngleOffset;

                        if (m_turretVertCapCurve.keys.Length > 1)
                        {
                            float turretRotAngle = Vector3.Angle(TurretParent.forward, m_turretTransform.forward);
                            // The turret's yaw from the parent's forward, 0–180 degrees, becomes a
                            // 0–1 curve input. Facing forward gives 0, turned 90 degrees gives
                            // 0.5, and facing backward gives 1.
                            float angleToForward = 1.0f - Mathf.Abs(180 - turretRotAngle) / 180f;
                            float downvAngleOffset = m_turretVertCapCurve.Evaluate(angleToForward);

                            // A negative curve value sets the lowest allowed downward pitch. A
                            // zero or positive value replaces the pitch outright.
                            if (downvAngleOffset < 0.0f)
                            {
                                vAngleOffset = Mathf.Max(vAngleOffset, downvAngleOffset);
                            }
                            else
                            {
                                vAngleOffset = downvAngleOffset;
                            }
                        }
                        else
                        {
                            // Without a usable curve, downward pitch is limited to 20 degrees.
                            vAngleOffset = Mathf.Max(vAngleOffset, -20.0f);
                        }
                    }

                    

                    // The sign is flipped because a positive rotation about the right axis tilts
                    // forward downward in Unity; this makes positive offsets raise the barrel.
                    Vector3 deltaTurretRotAxis = Quaternion.AngleAxis(-vAngleOffset, m_turretTransform.right) * m_turretTransform.forward;
                    Quaternion turretBarrelRot = m_lastVerticalRotation;

                    Quaternion goalRot = Quaternion.LookRotation(deltaTurretRotAxis);
                    // The rotation starts from the stored vertical rotation rather than the
                    // barrel's transform, which carries the −90 correction. It moves at most
                    // m_turretVerticalSpeed degrees per second.
                    Quaternion newRot = Quaternion.RotateTowards(turretBarrelRot, goalRot, m_turretVerticalSpeed * Time.deltaTime);

                    // If the rotation came out as NaN, the previous rotation is kept.
                    if (Single.IsNaN(newRot.x))
                    {
                        m_barrelTransform.rotation = m_lastVerticalRotation;
                    }
                    else
                    {
                        m_barrelTransform.rotation = newRot;
                    }

                    m_lastVerticalRotation = m_barrelTransform.rotation;

                    // Don't use inverted forward when correcting for barrel up matching turrets forward
                    m_barrelTransform.Rotate(new Vector3(-90, 0, 0));
                    // Converting back to the barrel's own axes and zeroing local y and z lets the
                    // barrel only pitch relative to its parent.
                    m_barrelTransform.localEulerAngles = new Vector3(m_barrelTransform.localEulerAngles.x, 0, 0);
                }

                float dotResult = Vector3.Dot(barrelToLookAt, ProjectedForward);
                // HasLockedOn latches on the first frame the test passes and stays set until
                // Reset.
                m_onTarget = dotResult > LockOnAccuracy ? true : false;

                if (m_onTarget)
                {
                    HasLockedOn = true;
                }
            }

            // Stored every frame, so the loose-turret correction always measures only one frame's
            // change in the parent's rotation.
            m_parentRotation = TurretParent.rotation;
        }
    }


    /// <summary>
    /// Requires a target transform and a Rigidbody on this object. The impulse of m_backBlastForce
    /// is applied at the turret, pointing away from the target.
    /// </summary>
    public void Shoot()
    {
        if(m_FireGun != null)
        {
            m_FireGun.Play();
        }
        
        Vector3 firingDir = m_targetTransform.position - m_turretTransform.position;

        // Back Blast on Physics objects
        this.rigidbody.AddForceAtPosition(-firingDir.normalized * m_backBlastForce, m_turretTransform.position, ForceMode.Impulse);

        // Now we need to offset the noise so that it still goes to the target, but with some error in direction which is based off of the turrets up
        Vector3 up = transform.up;
        firingDir = firingDir - Vector3.Dot(up, firingDir)*up;
    }

    /// <summary>
    /// Clearing the target makes Update_complex aim at a point 10 units ahead of and 20 below the
    /// turret. The barrel drops at m_droopSpeed while the yaw stays locked, until Reset restores
    /// both.
    /// </summary>
    public void DroopBarrel()
    {
        Target = null;
        m_lookAtPos = m_turretTransform.position + m_turretTransform.forward * 10 + Vector3.down * 20;
        m_turretVerticalSpeed = m_droopSpeed;
        LockHorizontalRotation = true;
    }

    #region PRIVATE_DATA
    // Serialised Data.
    [SerializeField]
    public GameObject m_Target = null;
    [SerializeField]
    private GameObject m_Turret = null;

    // Speed to turn the turret
    [SerializeField]
    private float m_turretSpeed = 10.0f;

    //Speed to raise the barrel up.
    [SerializeField]
    private float m_turretVerticalSpeed = 10.0f;
    
    // Maximum angle the barrel can rise up
    [SerializeField]
    private float m_verticalAngleUpCap = 15.0f;

    // Speed to push the barrel down
    [SerializeField]
    private float m_droopSpeed = 30.0f;

    // drops off toward turret starting forward direction
    [SerializeField]
    private AnimationCurve m_turretVertCapCurve;

    [SerializeField]
    private float m_backBlastForce = 150000;

    /// <summary>
    /// Recomputed every frame by the active handler, so a value set in the inspector is
    /// overwritten.
    /// </summary>
    [SerializeField]
    private bool m_onTarget = false;
    [SerializeField]
    private bool m_Aim = false;

    [SerializeField]
    private Animation m_FireGun;

    // Length of the barrel.
    private float m_barrelLength = 5;

    public bool LockHorizontalRotation = false;
    public bool LockVerticalRotation = false;


    /// <summary>
    /// Set from the mount found in Start; when no mount is found it stays null, Update_complex does
    /// nothing and GetBarrelEnd returns this object's position.
    /// </summary>
    GameObject m_barrel = null;
    Quaternion m_startTurretRot;
    Quaternion m_startBarrelRot;
    
    bool m_invertForward = false;

    Vector3 m_lookAtPos;
    Quaternion m_parentRotation;
    
    /// <summary>
    /// The barrel's rotation in LookRotation form, kept between frames as the start point for the
    /// vertical turn.
    /// </summary>
    Quaternion m_lastVerticalRotation;

    float m_projectedToUnprojectedAngle;

    Transform m_barrelTransform;
    Transform m_turretTransform;
    Transform m_targetTransform;
    Transform m_thisTransform;

    delegate void TurretUpdater();

    /// <summary>
    /// Null until Start assigns it.
    /// </summary>
    TurretUpdater TurretHandler;
    #endregion
}
