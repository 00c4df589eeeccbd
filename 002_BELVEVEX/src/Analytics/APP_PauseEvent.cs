/// <summary>
/// Analytics event APP_PauseEvent, with the values its callers fill in.
/// </summary>
public class APP_PauseEvent
{
    public string UIScreen { get; set; }
    public double SessionTime { get; set; }
}
