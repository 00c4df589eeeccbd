using UnityEngine;

/// <summary>
/// On a waypoint: the enemy tank appears here when the player reaches it, and drives the given
/// route if one is set.
/// </summary>
public class SpawnEnemy : MonoBehaviour
{
    [SerializeField] private Transform m_spawnLocation;
    [SerializeField] private WaypointControl m_waypointController;

    public Transform SpawnLocation { get { return m_spawnLocation; } }
    public WaypointControl WaypointController { get { return m_waypointController; } }
}
