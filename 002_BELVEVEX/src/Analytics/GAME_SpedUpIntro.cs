/// <summary>
/// Analytics event GAME_SpedUpIntro, with the values its callers fill in.
/// </summary>
public class GAME_SpedUpIntro
{
}
