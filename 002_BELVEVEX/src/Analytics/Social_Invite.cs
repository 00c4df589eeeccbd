/// <summary>
/// Analytics event Social_Invite, with the values its callers fill in.
/// </summary>
public class Social_Invite
{
    public string SocialMedium { get; set; }
    public bool Success { get; set; }
    public string ShareID { get; set; }
    public int Cash { get; set; }
    public int Gold { get; set; }
    public int PlayerLevel { get; set; }
    public int Energy { get; set; }
    public string UIScreen { get; set; }
    public double SessionTime { get; set; }
}
