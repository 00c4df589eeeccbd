/// <summary>
/// Analytics event GAME_TutorialStateCompleted, with the values its callers fill in.
/// </summary>
public class GAME_TutorialStateCompleted
{
    public int TutorialMission { get; set; }
    public string TutorialState { get; set; }
}
