/// <summary>
/// How the arms dealer's tank carousel picks a tank: as soon as a swipe starts (Bounce) or once
/// it settles (LookAtPlayer).
/// </summary>
public enum TankMode
{
    Bounce,
    LookAtPlayer
}
