/// <summary>
/// Analytics event MONE_TimedDeal, with the values its callers fill in.
/// </summary>
public class MONE_TimedDeal
{
    public string ID { get; set; }
    public string ItemName { get; set; }
}
