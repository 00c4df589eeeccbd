/// <summary>
/// Lifetime battle record of one tank, kept in the prefs under the tank's id.
/// </summary>
public class TankStats
{
    /// <summary>
    /// Keys take the form prefix + ID + "_" + stat name: a tank with ID "T1" stores its wins under
    /// "tankstats_T1_wins".
    /// </summary>
    private const string c_prefix = "tankstats_";

    public Tank Tank { get; set; }
    public int Wins { get; set; }
    public int Defeats { get; set; }
    public int Missions { get; set; }
    public int Perfect { get; set; }
    public int Good { get; set; }
    public int Distance { get; set; }

    /// <summary>
    /// Number of upgrade levels bought for the tank, over all its parts.
    /// </summary>
    public int Upgrades
    {
        get
        {
            PlayerTank playerTank = Tank as PlayerTank;
            // Enemy tanks, tanks without an upgrade list and a missing save store all give 0.
            if (playerTank == null || playerTank.Upgrades == null || PersistentGameData.Instance == null)
            {
                return 0;
            }
            int total = 0;
            for (int i = 0; i < playerTank.Upgrades.Items.Count; ++i)
            {
                // One is added per part, so a part at level 0 still counts: three parts at levels
                // 0, 2 and 1 give 1 + 3 + 2 = 6.
                total += PersistentGameData.Instance.GetBoughtUpgradeLevelForTank(playerTank.ID, i) + 1;
            }
            return total;
        }
    }

    /// <summary>
    /// Any stat with no stored key reads as 0, so a new tank starts with an empty record.
    /// </summary>
    public void Load()
    {
        Wins = SDDPrefs.GetInt(Key("wins"), 0);
        Defeats = SDDPrefs.GetInt(Key("defeats"), 0);
        Missions = SDDPrefs.GetInt(Key("missions"), 0);
        Perfect = SDDPrefs.GetInt(Key("perfect"), 0);
        Good = SDDPrefs.GetInt(Key("good"), 0);
        Distance = SDDPrefs.GetInt(Key("distance"), 0);
    }

    public void Save()
    {
        SDDPrefs.SetInt(Key("wins"), Wins);
        SDDPrefs.SetInt(Key("defeats"), Defeats);
        SDDPrefs.SetInt(Key("missions"), Missions);
        SDDPrefs.SetInt(Key("perfect"), Perfect);
        SDDPrefs.SetInt(Key("good"), Good);
        SDDPrefs.SetInt(Key("distance"), Distance);
    }

    private string Key(string name)
    {
        // Load and Save depend on Tank being set first, because every key includes its ID.
        return c_prefix + Tank.ID + "_" + name;
    }
}
