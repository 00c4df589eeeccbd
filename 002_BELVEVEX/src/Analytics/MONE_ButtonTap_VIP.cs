/// <summary>
/// Analytics event MONE_ButtonTap_VIP, with the values its callers fill in.
/// </summary>
public class MONE_ButtonTap_VIP
{
    public bool IsVIP { get; set; }
    public int Gold { get; set; }
    public int Cash { get; set; }
    public string TriggeredFrom { get; set; }
    public int PlayerLevel { get; set; }
}
