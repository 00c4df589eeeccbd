/// <summary>
/// Device quality tier; Forced is the level RalletecQualityLevel gives when high quality is forced.
/// </summary>
public enum EQualityLevel
{
    Low = 0,
    Medium = 1,
    High = 2,
    Forced = 3
}
