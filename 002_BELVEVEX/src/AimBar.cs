using UnityEngine;

/// <summary>
/// Base of the aim bars a mechanic swings: regions, cursor speed and time scale, and the shot it
/// grades when the player fires.
/// </summary>
public abstract class AimBar : MonoBehaviour
{
    private float m_timeScale = 1f;

    public float CursorSpeed { get; set; }

    public float TimeScale
    {
        get { return m_timeScale; }
        set { m_timeScale = value; }
    }

    /// <summary>
    /// True once the bonus charge has filled.
    /// </summary>
    public bool IsAtMaximum
    {
        get { return PowerCharge >= 1f; }
    }

    public abstract float BonusAmount { get; }
    public abstract float PowerCharge { get; }

    public abstract void SetRegions(float perfectRange, float missRange, float goodPoorSplit);
    public abstract void Show();
    public abstract void Hide();
    public abstract void UpdateAim();
    public abstract void Reset();
    public abstract Battle.BattleConstants.ShotDetails GetShotDetails();
    public abstract float BonusShotStrength(Battle.BattleConstants.ShotDetails shotDetails);

    /// <summary>
    /// A new tank starts at normal speed; the mechanic sets TimeScale again on each aim.
    /// </summary>
    public virtual void Initialise(Tank tank)
    {
        m_timeScale = 1f;
    }

    public virtual void StartAim() { }
    public virtual void Stop() { }
    public virtual void TankHit() { }
}
