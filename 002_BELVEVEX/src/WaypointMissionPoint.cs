/*
 * Tags a waypoint object with an inspector-set mission point kind, exposed read-only through
 * Point.
 */
using UnityEngine;

public class WaypointMissionPoint : MonoBehaviour 
{	
	public enum MissionPoint
	{
		None = 0,
		StartAim,
		WaitForBattleFinish,
	}
	
	#region Public Members
	
	public MissionPoint Point
	{  
		get { return m_MissionPoint; }
	}
	#endregion
	#region Private Members
	[SerializeField] MissionPoint m_MissionPoint;
	#endregion
}
