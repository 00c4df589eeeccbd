/// <summary>
/// Analytics event Host_Config, with the values its callers fill in.
/// </summary>
public class Host_Config
{
    public string Model { get; set; }
    public bool AudioOff { get; set; }
    public bool AudioRouting { get; set; }
    public bool UserMusic { get; set; }
    public double FreeRAM { get; set; }
    public double MbFree { get; set; }
    public double MbTotal { get; set; }
}
