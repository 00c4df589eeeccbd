/// <summary>
/// Analytics event MONE_Purchase_InstantTankDelivery, with the values its callers fill in.
/// </summary>
public class MONE_Purchase_InstantTankDelivery : MONE_Purchase
{
    public string TankName { get; set; }
}
