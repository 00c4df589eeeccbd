/// <summary>
/// Analytics event GAME_TutorialShotRate, with the values its callers fill in.
/// </summary>
public class GAME_TutorialShotRate
{
    public enum EventLocation
    {
        Battle,
        Pause
    }

    public int TutorialMission { get; set; }
    public int PerfectHits { get; set; }
    public int GoodHits { get; set; }
    public int PoorHits { get; set; }
    public int Misses { get; set; }
    public string FiredFrom { get; set; }
}
