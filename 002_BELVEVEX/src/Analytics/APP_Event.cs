/// <summary>
/// Analytics event APP_Event, with the values its callers fill in.
/// </summary>
public class APP_Event
{
    public string SubID { get; set; }
    public float Time { get; set; }
    public bool Threshold { get; set; }
    public bool Paused { get; set; }
    public bool IsHospitable { get; set; }
    public bool EntersSH { get; set; }
    public double SessionTime { get; set; }
}
