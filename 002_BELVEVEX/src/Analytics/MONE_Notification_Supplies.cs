/// <summary>
/// Analytics event MONE_Notification_Supplies, with the values its callers fill in.
/// </summary>
public class MONE_Notification_Supplies
{
    public string Response { get; set; }
    public string TriggeredFrom { get; set; }
    public int PlayerLevel { get; set; }
}
