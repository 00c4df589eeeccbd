/// <summary>
/// Analytics event APP_StartEvent, with the values its callers fill in.
/// </summary>
public class APP_StartEvent
{
    public bool AppGenuine { get; set; }
    public string BuildVersion { get; set; }
    public bool IsHospitable { get; set; }
    public string Locale { get; set; }
    public string OSVersion { get; set; }
    public bool SupportsCharity { get; set; }
    public string Model { get; set; }
    public bool EntersSH { get; set; }
    public string TimeZone { get; set; }
}
