/// <summary>
/// Analytics event GAME_JourneyStarted, with the values its callers fill in.
/// </summary>
public class GAME_JourneyStarted
{
    public string JourneyName { get; set; }
    public int PlayerLevel { get; set; }
    public int CurrentSupplies { get; set; }
}
