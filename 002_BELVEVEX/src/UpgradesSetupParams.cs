/// <summary>
/// Opens the upgrades screen on a category and a level button.
/// </summary>
public class UpgradesSetupParams : IScreenSetupParams
{
    public UpgradesNew.UpgradeTab Page { get; set; }

    public int UpgradeLevel { get; set; }
}
