/// <summary>
/// Analytics event GAME_SwitchColourOrder, with the values its callers fill in.
/// </summary>
public class GAME_SwitchColourOrder
{
    public int PlayerLevel { get; set; }
    public string EquippedPaintJobName { get; set; }
    public string EquippedCamoName { get; set; }
    public string TankEquipped { get; set; }
}
