/// <summary>
/// Analytics event GAME_GotAnIdeaTapped, with the values its callers fill in.
/// </summary>
public class GAME_GotAnIdeaTapped
{
}
