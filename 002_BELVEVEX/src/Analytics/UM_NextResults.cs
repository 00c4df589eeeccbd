/// <summary>
/// Analytics event UM_NextResults, with the values its callers fill in.
/// </summary>
public class UM_NextResults
{
    public string LadderID { get; set; }
    public int MissionID { get; set; }
}
