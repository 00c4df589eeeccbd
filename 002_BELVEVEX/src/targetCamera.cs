using UnityEngine;


/// <summary>
///  Handles a target camera that transitions between preset configurations
/// </summary>
public class TargetCamera : CameraFrameProvider
{
	[SerializeField] private float m_Distance = 15;
	[SerializeField] private float m_Offset = 5;
	[SerializeField] private float m_Up = 5;
	[SerializeField] private float m_TargetUp = 0;
	[SerializeField] public Transform m_Target;
	[SerializeField] public Transform m_Tank;
	[SerializeField] private float m_minZoomDistance = 60f;
	[SerializeField] private float m_maxZoomDistance = 150f;
	[SerializeField] private float m_zoomFov = 20f;
	[SerializeField] private float m_defaultFOV = 60f;
	private float m_tankMidHeight = 1.5f;
	
	[SerializeField] private Settings m_NextSet;
	[SerializeField] private Settings m_LastSet;

	private Settings m_initialLastSet;

	private float m_TargetCameraFixedCutTimer = -1; 
	private float m_Timer;
	private float m_TimerLast;
	private TargetCameraFixedCut m_TargetCameraFixedCut;

	private float m_desiredFOV;
	public static bool EnableZoom { get; set; }

	private bool m_firstFrame = true;

	private Vector3 m_camPosition;
	private Quaternion m_camRotation;
	private float m_camFOV;
	private CameraFrame m_frame;

	private struct Settings
	{
		public float m_Distance;
		public float m_Offset;
		public float m_Up;
		public float m_TargetUp;
	}

	static TargetCamera()
	{
		EnableZoom = true;
	}

	// Public Accessors
	public Transform Target { get { return m_Target; } set { m_Target = value; } }
	public Transform Tank { get { return m_Tank; } set { m_Tank = value; } }

	public float Distance { get { return m_Distance; } set { m_Distance = value; Update(); } }
	public float Up { get { return m_Up; } set { m_Up = value; Update(); } }
	public float Offset { get { return m_Offset; } set { m_Offset = value; Update(); } }
	public float TargetUp { get { return m_TargetUp; } set { m_TargetUp = value; Update();} }
	public float MinZoomDistance { get { return m_minZoomDistance; } set { m_minZoomDistance = value; } }
	public float MaxZoomDistance { get { return m_maxZoomDistance; } set { m_maxZoomDistance = value; } }
	public float ZoomFov { get { return m_zoomFov; } set { m_zoomFov = value; } }
	public float DefaultFOV { get { return m_defaultFOV; } set { m_defaultFOV = value; } }

	// Reset values from a source
	void Start ()
	{
		m_frame = ScriptableObject.CreateInstance<CameraFrame>();

		m_initialLastSet = m_LastSet;
		CopyCurrentToLast();
		m_NextSet = m_LastSet;
		m_desiredFOV = m_defaultFOV;
		Update();
	}

	public void Reset()
	{
		m_LastSet = m_initialLastSet;
		m_Timer = 0;

		m_camPosition = transform.position;
		m_camRotation = transform.rotation;
		m_camFOV = camera.fieldOfView;
		
		Start();
	}

	public override CameraFrame GetFrame()
	{
		m_frame.Set(m_camPosition, m_camRotation, m_camFOV, 10f);
		return m_frame;
	}

	public override CameraFrame GetLastCalculatedFrame()
	{
		return m_frame;
	}

	// Lerp this settings towards the target settings
	private void LerpSettings()
	{
		// Lerp
		m_Timer -= Time.deltaTime;
		// The blend ratio runs from 1 down to 0, so each value starts at the last set and ends at
		// the next set. A zero blend time jumps straight to the next set.
		float _ratio = (m_TimerLast != 0) ? (m_Timer / m_TimerLast) : 0;
		
		// Lerp clamps the ratio, so once the timer goes below zero every value stays on the next
		// set.
		m_Distance = Mathf.Lerp(m_NextSet.m_Distance, m_LastSet.m_Distance, _ratio);
		m_Up = Mathf.Lerp(m_NextSet.m_Up, m_LastSet.m_Up, _ratio);
		m_Offset = Mathf.Lerp(m_NextSet.m_Offset, m_LastSet.m_Offset, _ratio);
		m_TargetUp = Mathf.Lerp(m_NextSet.m_TargetUp, m_LastSet.m_TargetUp, _ratio);

	}

	// Update the camera position
	private void Update ()
	{
		// A narrower field of view allows a coarser terrain error: a 20 degree view gives 30, and
		// any view of 35 degrees or wider gives the floor of 15.
		float desiredQuality = 50.0f - m_camFOV;
		desiredQuality = Mathf.Max(desiredQuality, 15);
		
		if(Terrain.activeTerrain != null && FeatureSelector.TerrainLevel == FeatureSelector.FeatureLevel.Full)
		{
			Terrain.activeTerrain.heightmapPixelError = desiredQuality;
		}

		// Update for fixed cam events
		if(m_TargetCameraFixedCutTimer >= 0)
		{
			//Timer to come out of fixed camera
			m_TargetCameraFixedCutTimer -= Time.deltaTime;
			ResetFOV();

			GameObject lookAtTarget = null;

			if( m_TargetCameraFixedCut.m_Type == TargetCameraFixedCut.TargetType.PlayerTank)
			{
				lookAtTarget = m_Tank.gameObject;
				GameObject cameraPosition = m_TargetCameraFixedCut.m_CameraPos;
				Vector3 lookRotation = lookAtTarget.transform.position - cameraPosition.transform.position;

				m_camPosition = cameraPosition.transform.position;
				m_camRotation = Quaternion.LookRotation(lookRotation, Vector3.up);
			}
			else if (m_TargetCameraFixedCut.m_Type == TargetCameraFixedCut.TargetType.TargetTank)
			{
				lookAtTarget = m_Target.gameObject;
				GameObject cameraPosition = m_TargetCameraFixedCut.m_CameraPos;
				Vector3 lookRotation = lookAtTarget.transform.position - cameraPosition.transform.position;

				m_camPosition = cameraPosition.transform.position;
				m_camRotation = Quaternion.LookRotation(lookRotation, Vector3.up);
			}
			else
			{
				m_camPosition = m_TargetCameraFixedCut.m_CameraPos.transform.position;
				m_camRotation = m_TargetCameraFixedCut.m_CameraPos.transform.rotation;
			}

			m_firstFrame = true;
			return;
		}
		
		// Mutate the distance and terrain settings
		if (m_Timer > 0)
			LerpSettings();

		// get the 3rd person camera to adjust its position based on how far the target tank is.
		if(m_Target)
		{
			float tankDist = (m_Target.transform.position - m_camPosition).magnitude;
			// The target height is scaled by the ratio of the current view width to the default
			// view width. This keeps the target at the same spot on screen while the camera zooms.
			float originalFovSize = Mathf.Atan(m_defaultFOV * 0.5f * Mathf.Deg2Rad) * tankDist;
			float targetHeightRatio = m_TargetUp / originalFovSize;
			float fovSize = tankDist * Mathf.Atan(m_camFOV * 0.5f * Mathf.Deg2Rad);
			float actualHeight = fovSize * targetHeightRatio;
			actualHeight += m_tankMidHeight;
			
			// lock on the tank position
			Vector3 targetLock = m_Target.transform.position + Vector3.up * actualHeight;
			Vector3 tankPos = m_Tank.transform.position + Vector3.up * m_tankMidHeight;
			
			Vector3 cameraLockOn = targetLock - tankPos;
			// The heading is flattened so that height differences between the tanks never tilt the
			// follow direction.
			cameraLockOn.y = 0;
			cameraLockOn.Normalize();
			
			Vector3 perpVector = Vector3.Cross(cameraLockOn, Vector3.up);
			perpVector.Normalize();
			
			// The camera sits behind the player tank along the heading, is shifted sideways by the
			// offset, and is raised by the up value.
			Vector3 desiredCameraPos = tankPos - cameraLockOn * m_Distance;
			desiredCameraPos += perpVector * m_Offset;
			desiredCameraPos += Vector3.up * m_Up;
			
			m_camPosition = desiredCameraPos;
			
			// On the first follow frame there is no earlier rotation to keep, so the camera aims
			// straight at the target.
			if (m_firstFrame)
			{
				cameraLockOn = targetLock - m_camPosition;
				
				m_firstFrame = false;
			}
			else
			{
				// clever bit that keeps the target on the same part of the screen if the camera is changing its heading because the tank itself is changing its heading
				// we want the target to always appear on the same part of the screen for consistency
				// so we get a ray from the camera along its forward axis and a plane along the camera forward axis but containing the location of the tank turret center
				// then we find the point where the ray hits this plane.
				// we want to try and make sure that the camera is always pointing at this point, so we do this in the same way that we adjust the camera for the target height 
				// so we can keep the previous code intact.
				Vector3 cameraDirection = m_camRotation * Vector3.forward;
				Plane turretHeightPlane = new Plane(-cameraDirection, targetLock);
				Ray currentCameraRay = new Ray(m_camPosition, cameraDirection);
				float rayDistance = 0;
				if (turretHeightPlane.Raycast(currentCameraRay, out rayDistance))
				{
					// if we are in a normal situation the plane won't be behind us and will intersect our position
					Vector3 planeIntersection = currentCameraRay.GetPoint(rayDistance);
					// The camera moves only 10% of the way from its current aim point toward the
					// target each frame. This damps turning when the tank changes heading.
					targetLock = planeIntersection + (targetLock - planeIntersection)*0.1f;
					cameraLockOn = targetLock - m_camPosition;
				}
				
			}
			
			cameraLockOn.Normalize();
			
			m_camRotation = Quaternion.LookRotation(cameraLockOn, Vector3.up);
		}

		if (EnableZoom) 
		{
			UpdateCameraFOV(m_desiredFOV);
		}
	}

	// Copy preset settings into a settings struct
	private Settings CopyPresetToSetting(CameraPreset preset)
	{
		Settings setting = new Settings();
		setting.m_Distance	= preset.Distance;
		setting.m_Offset	= preset.Offset;
		setting.m_Up		= preset.Up;
		setting.m_TargetUp	= preset.TargetUp;

		return setting;
	}

	// Copy current settings into target settings (position without distance)
	private void CopyCurrentToLast()
	{
		// The last set is a snapshot of the values currently blended, so a new blend always starts
		// from where the camera is now.
		m_LastSet.m_Distance = m_Distance;
		m_LastSet.m_Offset = m_Offset;
		m_LastSet.m_Up = m_Up;
		m_LastSet.m_TargetUp = m_TargetUp;
	}

	/// <summary>
	///  Set a fixed camera for X seconds
	/// </summary>
	public void SetFixed(TargetCameraFixedCut obj)
	{
		m_TargetCameraFixedCutTimer = obj.m_Time;
		m_TargetCameraFixedCut = obj;
	}

	/// <summary>
	///  Set up a settings blend off of a modifier
	/// </summary>
	public void Modify(TargetCameraModifier obj)
	{

		// The last set must be captured before the next set is overwritten, otherwise the blend
		// would start from the wrong values.
		CopyCurrentToLast();
		if(obj.m_Preset != null)
			m_NextSet = CopyPresetToSetting(obj.m_Preset);
		else
		{
			m_NextSet.m_Distance		= obj.m_Distance;
			m_NextSet.m_Offset			= obj.m_Offset;
			m_NextSet.m_Up				= obj.m_Up;
			m_NextSet.m_TargetUp		= obj.m_TargetUp;
		}

		m_Timer = obj.m_Time;
		m_TimerLast = obj.m_Time;

		// The blend is applied at once so the first frame already uses the new timer.
		LerpSettings();

	}
	
	public void SetZoom(float zoom)
	{
		if ( m_Tank != null && m_Target != null )
		{
			float distance = (m_Target.transform.position - m_Tank.transform.position).magnitude;
			// t goes from 0 at the minimum zoom distance to 1 at the maximum zoom distance. With
			// the defaults, a distance of 105 gives t = 0.5.
			float t = Mathf.Clamp01((distance - m_minZoomDistance) / (m_maxZoomDistance - m_minZoomDistance));
			// The field of view is blended from the default value, so repeated calls with the same
			// zoom and distance give the same result.
			float maxZoom = Mathf.Lerp(m_defaultFOV, m_zoomFov, t);
			m_desiredFOV = Mathf.Lerp(m_defaultFOV, maxZoom, Mathf.Clamp01(zoom));
		}
	}

	private void ResetFOV()
	{
		m_desiredFOV = m_defaultFOV;
		m_camFOV = m_defaultFOV;
	}

	private void UpdateCameraFOV( float desiredFov )
	{
		//Limit zoom speed based on screen size. Want roughly 1 sec to zoom from min to target zoom independant of screen size
		float maxFov =  90f*Time.deltaTime; 
		float fovDifference = desiredFov - m_camFOV;

		//limit fov rate so that zoom on first frame is less abrupt
		fovDifference = Mathf.Clamp(fovDifference, -maxFov, maxFov);

		m_camFOV += fovDifference;
	}
}
