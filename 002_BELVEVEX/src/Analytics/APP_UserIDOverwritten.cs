/// <summary>
/// Analytics event APP_UserIDOverwritten, with the values its callers fill in.
/// </summary>
public class APP_UserIDOverwritten
{
    public string NewUserId { get; set; }
    public string OldUserId { get; set; }
}
