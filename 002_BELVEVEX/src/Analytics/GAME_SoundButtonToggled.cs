/// <summary>
/// Analytics event GAME_SoundButtonToggled, with the values its callers fill in.
/// </summary>
public class GAME_SoundButtonToggled
{
    public bool On { get; set; }
}
