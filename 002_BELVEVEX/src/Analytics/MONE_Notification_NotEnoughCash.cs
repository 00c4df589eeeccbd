/// <summary>
/// Analytics event MONE_Notification_NotEnoughCash, with the values its callers fill in.
/// </summary>
public class MONE_Notification_NotEnoughCash
{
}
