/// <summary>
/// Analytics event GAME_TankSelected, with the values its callers fill in.
/// </summary>
public class GAME_TankSelected
{
    public int PlayerLevel { get; set; }
    public string TankSelected { get; set; }
    public int SelectedTankTier { get; set; }
}
