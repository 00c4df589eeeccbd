/// <summary>
/// Analytics event UM_EntersStore, with the values its callers fill in.
/// </summary>
public class UM_EntersStore
{
    public double SessionTime { get; set; }
}
