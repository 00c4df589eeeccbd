/// <summary>
/// Analytics event MONE_ButtonTap_Supplies, with the values its callers fill in.
/// </summary>
public class MONE_ButtonTap_Supplies
{
    public int SuppliesAvaliable { get; set; }
    public string TriggeredFrom { get; set; }
    public int PlayerLevel { get; set; }
}
