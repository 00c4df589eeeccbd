/// <summary>
/// Analytics event APP_QuitEvent, with the values its callers fill in.
/// </summary>
public class APP_QuitEvent
{
    public double SessionTime { get; set; }
}
