/*
 * At Awake, gathers the Waypoint components on this object's direct children into List, sorted by
 * name, which defines the route order. In the editor, DrawPath draws the route as gizmos while the
 * object is selected.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class WaypointSet : MonoBehaviour 
{		
	public List<Waypoint> List { get; protected set; }
	
	private void Awake() {
		List<Waypoint> temp = new List<Waypoint>();
		for ( int i = 0; i < transform.childCount; i++ ) {
			GameObject obj = transform.GetChild(i).gameObject;
			Waypoint p = obj.transform.GetComponent<Waypoint>();
			
			if ( p != null ) 
				temp.Add(p);
		}
		
		// Sorting is by name as text, not by number, so "Waypoint10" comes before "Waypoint2".
		temp.Sort( (x, y) => string.Compare(x.name, y.name) );
		
		List = temp;
	}

    static int WaypointSorter(Waypoint a, Waypoint b) {
        return a.name.CompareTo(b.name);
    }

	private void OnDrawGizmosSelected() {
		DrawPath();
	}
	
	public void DrawPath() {
		// Unlike Awake, this takes Waypoints from every descendant and from this object, and
		// rebuilds the list on every draw.
		List<Waypoint> waypointsList = new List<Waypoint>( GetComponentsInChildren<Waypoint>() );
		waypointsList.Sort( WaypointSorter );
		
		Waypoint wayPointA = null;
		foreach ( Waypoint wayPointB in waypointsList ) 
		{
			if ( wayPointA != null ) {
				Gizmos.color = Color.red;
                Gizmos.DrawLine(wayPointA.transform.position, wayPointB.transform.position);

                Vector3 dirVec = wayPointA.transform.position - wayPointB.transform.position;
                Vector3 midPoint = (wayPointB.transform.position + wayPointA.transform.position) * 0.5f;
                dirVec.Normalize();
                dirVec *= 5.0f;

                // Rotates the 5-unit vector pointing back toward A by +30 degrees, then by -60
                // degrees to reach -30; the two rays form a chevron at the midpoint that points
                // toward B.
                dirVec = Quaternion.AngleAxis(30.0f, Vector3.up) * dirVec;
                Gizmos.DrawRay(midPoint, dirVec);

                dirVec = Quaternion.AngleAxis(-60.0f, Vector3.up) * dirVec;
                Gizmos.DrawRay(midPoint, dirVec);
			}
			
			// Marks the first waypoint yellow and every later one green.
			if ( wayPointA == null ) { 
				wayPointB.DrawWaypoint(Color.yellow);
			}
			else {
                wayPointB.DrawWaypoint(Color.green); 
			}
			wayPointA = wayPointB;
		}
	}
}
