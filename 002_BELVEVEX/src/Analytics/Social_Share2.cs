/// <summary>
/// Analytics event Social_Share2, with the values its callers fill in.
/// </summary>
public class Social_Share2
{
    public string ShareGUID { get; set; }
    public string RewardType { get; set; }
    public int RewardValue { get; set; }
    public string UIScreen { get; set; }
    public double SessionTime { get; set; }
}
