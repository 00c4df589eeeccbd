/// <summary>
/// Analytics event GAME_BattleRestarted, with the values its callers fill in.
/// </summary>
public class GAME_BattleRestarted
{
    public int PlayerLevel { get; set; }
    public string PlayerTankName { get; set; }
    public string EnemyTankName { get; set; }
    public float PlayerTankHealth { get; set; }
    public float EnemyTankHealth { get; set; }
    public string MissionType { get; set; }
    public string RestartType { get; set; }
}
