/// <summary>
/// Analytics event App_AskedForReview, with the values its callers fill in.
/// </summary>
public class App_AskedForReview
{
    public string ButtonPressed { get; set; }
    public int PlayerLevel { get; set; }
    public int CurrentTier { get; set; }
    public int CurrentTierMission { get; set; }
}
