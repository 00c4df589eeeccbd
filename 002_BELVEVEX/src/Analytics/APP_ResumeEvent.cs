/// <summary>
/// Analytics event APP_ResumeEvent, with the values its callers fill in.
/// </summary>
public class APP_ResumeEvent
{
    public string UIScreen { get; set; }
}
