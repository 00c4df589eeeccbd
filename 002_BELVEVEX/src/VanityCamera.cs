using UnityEngine;

/// <summary>
/// Vanity camera.
/// Cycles through 2 modes, Animation and Orbit, where Animation will always tower behind the player
/// and orbit which allows the user to move around the tank using the touch.
/// After not touching the screen for a couple of seconds the camera cycles back to Animation from Orbit mode
/// </summary>
public class VanityCamera : CameraFrameProvider
{
	public enum VanityShotState
	{
		Animate,
		Orbit
	}
	
	/// <summary>
	/// Seconds of no touch in Orbit mode before returning to the animated shot.
	/// </summary>
	[SerializeField] float m_timeToSwitchToAnimation = 5.0f;
	/// <summary>
	/// A press released within this many seconds counts as a tap that can trigger GoBack.
	/// </summary>
	[SerializeField] float m_backTapTime = 0.2f;
	[SerializeField] Animation m_vanityAnimation = null;
    [SerializeField] CameraLookAtScript m_vanityLookAt = null;
	
	//private tracking vars
	VanityShotState m_currentShotState = VanityShotState.Animate;
	CameraFrame m_cameraFrame = null;
	CameraController.Transition m_transition = null;
	
	float m_switchToAnimTimer = 0.0f;
	float m_tapTimer = 0.0f;
	float m_lookAtFov = 45.0f;
	
	bool m_allowTapBack = false;
	bool m_canSwitchToOrbit = true;
	
	Vector3 m_downPosition;
	Vector3 m_upPosition;
	
	CameraController m_cameraController = null;
	//Properties
	public bool CanSwitchToOrbit
	{
		get { return m_canSwitchToOrbit; }
		set { m_canSwitchToOrbit = value; }
	}
	
	public VanityShotState State
	{
		get { return m_currentShotState; }
	}
	
	void Awake()
	{
		m_cameraController = gameObject.GetComponent<CameraController>();
		// One frame object is reused; in Animate mode it is refreshed from the camera each update.
		m_cameraFrame = ScriptableObject.CreateInstance<CameraFrame>();
		m_transition = new CameraController.Transition();
		m_transition.Method = CameraController.Transition.TransitionMethod.Smooth;
		m_transition.Time = 0.5f;
	}
	
    void Start()
    {
		SetVanityState(VanityShotState.Animate);
		m_switchToAnimTimer = m_timeToSwitchToAnimation;
	}
	
	void Update()
	{
		if(FrontendManager.Instance.UIActive)
		{
			//check the input to support our Animation -> Orbit -> Animation setup
			if(Input.GetMouseButtonDown(0))
			{
				//reset the tracking vars
				m_tapTimer = 0f;
				//If they've tapped on a part of the UI mark this so we don't go back
				m_allowTapBack = !FrontendManager.IsPointOverNGUIElement(Input.mousePosition);
				
				m_downPosition = Input.mousePosition;
			}
			else if(Input.GetMouseButton(0) || m_vanityLookAt.IsMoving)
			{
				//update our tracking vars
				m_tapTimer += Time.deltaTime;
				m_upPosition = Input.mousePosition;
				
				//reset our auto back function
				m_switchToAnimTimer = m_timeToSwitchToAnimation;
			}
			else if(Input.GetMouseButtonUp(0) && FrontendManager.IsPointOverNGUIElement(Input.mousePosition))
			{
				//Allows us to cancel the go back if we tap over a UI element
				m_allowTapBack = false;
			}
		}
		
		float screenDpi = Screen.dpi > 0.0f ? Screen.dpi : 96f;
		// Tap movement limit is half an inch in pixels; with dpi unknown 96 is assumed, giving 48
		// pixels.
		float tapDistToTriggerBackMode = 0.5f * screenDpi;
		
		switch(m_currentShotState)
		{	
			case VanityShotState.Animate:
			{
				//special case, if we're over UI don't switch to orbit, as the user may be trying to transition between tanks
				if(FrontendManager.Instance.UIActive && Input.GetMouseButton(0) && !FrontendManager.IsPointOverNGUIElement(Input.mousePosition) && m_canSwitchToOrbit)
				{
					SetVanityState(VanityShotState.Orbit);
				}
				else
				{
					m_cameraFrame.FromCamera(camera);
				}
			}
			break;
			
			case VanityShotState.Orbit:
			{
                m_switchToAnimTimer-= Time.deltaTime;
                if(m_switchToAnimTimer <= 0.0f)
                {
                    SetVanityState( VanityShotState.Animate);
                }
				
				//if there was a release of touch/tap over moment and we're allowed to go back, and they've tapped with a specific time and distance then go back to the menu
				if(FrontendManager.Instance.UIActive && Input.GetMouseButtonUp(0) && m_allowTapBack && m_tapTimer <= m_backTapTime)
				{
					if((m_upPosition - m_downPosition).magnitude < tapDistToTriggerBackMode)
					{
						FrontendManager.Instance.GoBack();
					}
				}
			}
			break;
			
			default:
			break;
		}
	}
	
    public void SetVanityState(VanityShotState shotState)
    {
        switch(shotState)
        {
            case VanityShotState.Animate:
            {
                if(m_cameraController != null)
                {
                    m_cameraController.enabled = false;
                }
				
                m_vanityAnimation.enabled = true;
                // Stop then Play restarts the shot from its start rather than resuming.
                m_vanityAnimation.Stop();
                m_vanityAnimation.Play();
                m_vanityLookAt.enabled = false;
            }
            break;
			
            case VanityShotState.Orbit:
            {
				if(m_cameraController != null)
				{
					m_cameraController.enabled = true;
				}
				
				m_vanityLookAt.CameraFOV = m_lookAtFov;
                m_switchToAnimTimer = m_timeToSwitchToAnimation;
                m_vanityAnimation.enabled = false;
                m_vanityLookAt.enabled = true;				
                // Smoothing and toolbar restore only on an actual mode change, not on repeat
                // calls.
                if(m_currentShotState != shotState ) 
                {
                    m_vanityLookAt.SmoothTransition = true;
                    ToolBar.Instance.HideForScreenCapture(false);
                }
            }
            break;
        }
        m_currentShotState = shotState;
    }

	public override CameraFrame GetFrame()
	{
		return m_cameraFrame;
	}

}
