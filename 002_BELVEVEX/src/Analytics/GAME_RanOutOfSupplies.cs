/// <summary>
/// Analytics event GAME_RanOutOfSupplies, with the values its callers fill in.
/// </summary>
public class GAME_RanOutOfSupplies
{
    public int PlayerLevel { get; set; }
    public int GoldAvaliable { get; set; }
}
