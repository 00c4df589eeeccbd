/// <summary>
/// Analytics event MONE_Notification_TankDiscountOffer, with the values its callers fill in.
/// </summary>
public class MONE_Notification_TankDiscountOffer
{
    public string Response { get; set; }
}
