/// <summary>
/// Analytics event GAME_EquipPaintJob, with the values its callers fill in.
/// </summary>
public class GAME_EquipPaintJob
{
    public int PlayerLevel { get; set; }
    public int NoOfPaintJobsOwned { get; set; }
    public string EquippedPaintJobName { get; set; }
    public string EquippedCamoName { get; set; }
    public string TankEquipped { get; set; }
}
