using UnityEngine;

/// <summary>
/// A tank in the battle: the Tank data it was built from and its parts (turret, tracks, distance
/// tracker, particles, destruction) found on the same object.
/// </summary>
public class TankObject : MonoBehaviour
{
    public Tank Tank { get; set; }

    public TurretControl Turret { get { return GetComponent<TurretControl>(); } }
    public TrackControl Tracks { get { return GetComponent<TrackControl>(); } }
    public DistanceTracker Tracker { get { return GetComponent<DistanceTracker>(); } }
    public PlayParticles Particles { get { return GetComponent<PlayParticles>(); } }
    public TankDestruction Destruction { get { return GetComponent<TankDestruction>(); } }

    /// <summary>
    /// Back to the start of a round: turret straight, tracks stopped, effects off, not wrecked.
    /// </summary>
    public void Reset()
    {
        if (Turret != null)
        {
            Turret.Reset();
        }
        if (Tracks != null)
        {
            Tracks.Reset();
        }
        if (Tracker != null)
        {
            Tracker.Reset();
        }
        if (Particles != null)
        {
            Particles.StopAll();
        }
        if (Destruction != null)
        {
            Destruction.Reset();
        }
    }

    /// <summary>
    /// At the end of a round the body goes back to smoothed physics moves for the kill cam.
    /// </summary>
    public void EnableDefaultInterpolation()
    {
        if (rigidbody != null)
        {
            rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
        }
    }
}
