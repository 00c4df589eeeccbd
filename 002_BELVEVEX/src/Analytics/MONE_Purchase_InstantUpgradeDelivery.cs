/// <summary>
/// Analytics event MONE_Purchase_InstantUpgradeDelivery, with the values its callers fill in.
/// </summary>
public class MONE_Purchase_InstantUpgradeDelivery : MONE_Purchase
{
    public int UpgradeLevel { get; set; }
    public string UpgradeType { get; set; }
}
