/// <summary>
/// Analytics event Social_Share, with the values its callers fill in.
/// </summary>
public class Social_Share
{
    public string ShareGUID { get; set; }
    public string SocialMedium { get; set; }
    public bool Success { get; set; }
    public string ShareID { get; set; }
    public int Cash { get; set; }
    public int Gold { get; set; }
    public int PlayerLevel { get; set; }
    public int Energy { get; set; }
}
