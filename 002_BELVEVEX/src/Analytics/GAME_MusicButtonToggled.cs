/// <summary>
/// Analytics event GAME_MusicButtonToggled, with the values its callers fill in.
/// </summary>
public class GAME_MusicButtonToggled
{
    public bool On { get; set; }
}
