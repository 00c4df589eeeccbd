/// <summary>
/// Analytics event UM_Engage, with the values its callers fill in.
/// </summary>
public class UM_Engage
{
    public string LadderID { get; set; }
    public int MissionID { get; set; }
}
