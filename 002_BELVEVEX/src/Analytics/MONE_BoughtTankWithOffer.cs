/// <summary>
/// Analytics event MONE_BoughtTankWithOffer, with the values its callers fill in.
/// </summary>
public class MONE_BoughtTankWithOffer
{
    public int PlayerLevel { get; set; }
    public int Cost { get; set; }
    public int Discount { get; set; }
}
