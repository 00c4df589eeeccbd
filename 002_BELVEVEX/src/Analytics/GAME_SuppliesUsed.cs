/// <summary>
/// Analytics event GAME_SuppliesUsed, with the values its callers fill in.
/// </summary>
public class GAME_SuppliesUsed
{
    public int PlayerLevel { get; set; }
    public int CurrentSupplies { get; set; }
    public string UsedFrom { get; set; }
}
