/// <summary>
/// Analytics event GAME_EquipCamo, with the values its callers fill in.
/// </summary>
public class GAME_EquipCamo
{
    public int PlayerLevel { get; set; }
    public int NoOfCamosOwned { get; set; }
    public string EquippedPaintJobName { get; set; }
    public string EquippedCamoName { get; set; }
    public string TankEquipped { get; set; }
}
