/// <summary>
/// Analytics event MONE_ButtonTap_Price, with the values its callers fill in.
/// </summary>
public class MONE_ButtonTap_Price
{
    public string Currency { get; set; }
    public int Cost { get; set; }
    public string TriggeredFrom { get; set; }
    public int PlayerLevel { get; set; }
}
