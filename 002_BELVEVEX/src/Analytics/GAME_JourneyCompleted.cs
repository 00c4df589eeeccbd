/// <summary>
/// Analytics event GAME_JourneyCompleted, with the values its callers fill in.
/// </summary>
public class GAME_JourneyCompleted
{
    public string JourneyName { get; set; }
    public int PlayerLevel { get; set; }
    public int CurrentSupplies { get; set; }
}
