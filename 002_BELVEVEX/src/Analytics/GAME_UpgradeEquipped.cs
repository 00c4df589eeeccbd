/// <summary>
/// Analytics event GAME_UpgradeEquipped, with the values its callers fill in.
/// </summary>
public class GAME_UpgradeEquipped
{
    public int PlayerLevel { get; set; }
    public string UpgradeType { get; set; }
    public string UpgradeLevel { get; set; }
    public bool UsedInstantDelivery { get; set; }
    public string TankUpgraded { get; set; }
}
