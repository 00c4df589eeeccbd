/// <summary>
/// Analytics event UM_ExitChalModeConnectScreen, with the values its callers fill in.
/// </summary>
public class UM_ExitChalModeConnectScreen
{
    public bool PressedContinue { get; set; }
    public int PlayerLevel { get; set; }
    public int BestTPI { get; set; }
    public int CashReward { get; set; }
}
