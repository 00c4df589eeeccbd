/// <summary>
/// Analytics event MONE_Notification_VIP, with the values its callers fill in.
/// </summary>
public class MONE_Notification_VIP
{
    public string Response { get; set; }
    public string TriggeredFrom { get; set; }
}
