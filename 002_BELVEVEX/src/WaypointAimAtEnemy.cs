using UnityEngine;

/// <summary>
/// On a waypoint: whether the player's turret aims at the enemy from here on.
/// </summary>
public class WaypointAimAtEnemy : MonoBehaviour
{
    [SerializeField] private bool m_aimingAtTarget = true;

    public bool AimingAtTarget { get { return m_aimingAtTarget; } }
}
