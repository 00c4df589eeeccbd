/// <summary>
/// Analytics event MONE_PlayerReceivesFreeGold, with the values its callers fill in.
/// </summary>
public class MONE_PlayerReceivesFreeGold
{
    public int PlayerLevel { get; set; }
    public int GoldAfterGift { get; set; }
    public string TriggeredFrom { get; set; }
}
