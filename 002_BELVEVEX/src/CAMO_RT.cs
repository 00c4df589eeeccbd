/// <summary>
/// Named slots of PersistentGameObject.CamoRTs; slots 0 to 3 are the garage's and the arms dealer's.
/// </summary>
public enum CAMO_RT
{
    CAMO_RT_CHALLENGE_VIEW = 4
}
