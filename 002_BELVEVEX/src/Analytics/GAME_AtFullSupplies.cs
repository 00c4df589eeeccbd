/// <summary>
/// Analytics event GAME_AtFullSupplies, with the values its callers fill in.
/// </summary>
public class GAME_AtFullSupplies
{
    public int PlayerLevel { get; set; }
}
