using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Drives a TrackControl along a WaypointSet in name order, advancing when the tank comes within
/// m_ApproachDistance of the next point.
/// </summary>
public class WaypointControl : MonoBehaviour 
{
#region Public members.
	[SerializeField] public TrackControl m_MainTank = null;
	
    // Distance desired between the waypoint position and the tank when driving.
    [SerializeField] float m_ApproachDistance = 15.0f;
    
    
    // If set, repeats the same set of way points rather than using the next set.
    // (When it gets the last one, it starts hitting the first ones again).
    [SerializeField] bool m_Repeat = false;
    
    // Hold tank for tutorial purposes
    public bool HoldTank { get; set; }
    
#region WayPoint Events
	public delegate void WayPointChanged();
    public event WayPointChanged OnWayPointExit;
    public event WayPointChanged OnWayPointChanged;
#endregion
#region WayPoint Getters/Setters
	public WaypointSet WaypointSet
	{		 
		get { return m_Waypoints; }
		set { m_Waypoints = value; }
	}
#endregion
	
#endregion
#region Protected/Private Members.
    // Reference to all of our waypoints.
    [SerializeField]
	WaypointSet m_Waypoints = null;
	
    // Init the tank to the first waypoint when the control is started.
    [SerializeField] private bool m_InitOnStart = false;
    
    // Internal counter, keeps track of how many waypoints have been gone to.
    int m_waypointIndex = 0;
    
    WaypointUIPanel m_currentUIPanel;

    Timer m_stoptimer = new Timer();
    
	Waypoint m_nextWaypoint;
	Waypoint m_currentWaypoint;
	
	public GameObject CurrentWaypointObject {
		get {
			return m_currentWaypoint.gameObject;
		}
	}
	
	/// <summary>
	/// Runs every frame, so HoldTank or a missing current waypoint stops the tank at once; other
	/// speed values leave the setting unchanged.
	/// </summary>
	private void SetTankSpeedFromWaypointData() {
		if ( HoldTank || m_currentWaypoint == null ) {
			m_MainTank.SpeedSetting = TrackControl.Speed.Stop;
			return;
		}
		switch (  m_currentWaypoint.SpeedSetting ) {
			case Waypoint.Speed.Full:
				m_MainTank.SpeedSetting = TrackControl.Speed.Full;
				break;
			case Waypoint.Speed.Medium:
				m_MainTank.SpeedSetting = TrackControl.Speed.Medium;
				break;
			case Waypoint.Speed.Slow:
				m_MainTank.SpeedSetting = TrackControl.Speed.Slow;
				break;
		}
	}
	
	// Upon changing the next WayPoint, alert the Tank.
	//
	public Waypoint NextWaypoint {
		get { return m_nextWaypoint; }
		// Setting this advances the path: the old current waypoint's panel is closed, the old next
		// waypoint becomes current and runs Execute, and the tank steers to the new value. Order
		// matters because exit events must see the old state.
		protected set {
			float stopTime = 1.0f;
			
			if ( m_currentUIPanel != null ) { 
				m_currentUIPanel.OnWaypointExit(); 
				m_currentUIPanel = null;
			}
				
			if ( OnWayPointExit != null ) {
				OnWayPointExit();	
			}
			
			m_currentWaypoint = m_nextWaypoint;
			// m_nextWaypoint must be non-null here, so never assign this property after it has
			// already been set to null.
			m_currentWaypoint.Execute();
						
			m_nextWaypoint = value;
			
			// A full stop turn holds a one second timer; nothing shown reads it beyond ticking it
			// in Update.
			if ( m_currentWaypoint.FullStopTurn ) { 
				m_stoptimer.Start(stopTime);
			}
			
			
			GameObject NextWaypointObj = null; 
			// Null means the path ended; the tank is given a null steering destination.
			if ( m_nextWaypoint != null ) {
				NextWaypointObj = m_nextWaypoint.gameObject;
			}
			
			// Steer it to the next waypoint.
			m_MainTank.SetSelfSteerDestination( NextWaypointObj );
			
			if ( OnWayPointChanged != null ) {
				Waypoint waypoint = m_currentWaypoint.gameObject.GetComponent<Waypoint>();			
				OnWayPointChanged();
			}
			
			if ( m_currentWaypoint != null ) {
				m_currentUIPanel = m_currentWaypoint.gameObject.GetComponent<WaypointUIPanel>();
				if (m_currentUIPanel != null) m_currentUIPanel.OnWaypointEnter(); 
			}
			
			TutorialWaypointTrigger triggerPoint = m_currentWaypoint.GetComponent<TutorialWaypointTrigger>();
			if ( triggerPoint != null ) {
				triggerPoint.OnWaypointEnter();
			}
		}
	}
	
#endregion
	
	void Start() {
        if ( m_InitOnStart ) {
			Init( true );
		}	
	}
	
	public void Init() {
		Init(true);
	}
	
	/// <summary>
	/// Requires a non-empty set with at least two waypoints: index 0 becomes the current point and
	/// index 1 the next one.
	/// </summary>
	public void Init(bool teleport) {
		m_Waypoints.List.ForEach( (Waypoint w) => { w.Init(); } );
		
		m_waypointIndex = 0;
		
		// The post-increment leaves m_waypointIndex at 1, which is the index read for NextWaypoint
		// below.
		m_nextWaypoint = m_Waypoints.List[m_waypointIndex++];
		if ( teleport ) {		
			m_MainTank.transform.position = m_nextWaypoint.transform.position;
			m_MainTank.transform.rotation = m_nextWaypoint.transform.rotation;
		}
        m_MainTank.SelfSteer = true;

        NextWaypoint = m_Waypoints.List[m_waypointIndex];
        HoldTank = false;

        // A tiny duration lets the timer finish almost at once so no stop is pending after Init.
        m_stoptimer.Start(0.01f);  // start the stop timer to a finish
	}

	void Update () 
	{		 
        if (m_MainTank == null) return;
        SetTankSpeedFromWaypointData();
        // TValue reaches exactly 1.0 when finished, after which ticking is skipped.
        if (m_stoptimer.TValue != 1.0f)
            m_stoptimer.Update(Time.deltaTime);
        bool getNextWaypoint = false;

		// Distance check between the tank and the next waypoint.
		// Changes waypoints when the value is low enough.
		if ( NextWaypoint != null ) {
			Vector3 dirVec = NextWaypoint.transform.position - m_MainTank.transform.position;
			float waypointDistance = dirVec.magnitude;
			if ( waypointDistance < m_ApproachDistance ) {
				getNextWaypoint = true;
			}
		} 
		
		if ( getNextWaypoint ) {
			// Pre-increment moves past the point just reached. With 5 waypoints, reaching index 4
			// gives 5, which is out of range, so the path wraps or ends.
			if ( ++m_waypointIndex < m_Waypoints.List.Count ) {
                NextWaypoint = m_Waypoints.List[ m_waypointIndex ];
            }
			else if ( m_Repeat ) {
				// Wrapping to index 0 makes the first waypoint the next target again.
				m_waypointIndex = 0;
				NextWaypoint = m_Waypoints.List[ m_waypointIndex ];
			}
			else {
                NextWaypoint = null;
			}
		}
	}
}
