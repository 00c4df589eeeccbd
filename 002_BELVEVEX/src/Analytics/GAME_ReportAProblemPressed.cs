/// <summary>
/// Analytics event GAME_ReportAProblemPressed, with the values its callers fill in.
/// </summary>
public class GAME_ReportAProblemPressed
{
}
