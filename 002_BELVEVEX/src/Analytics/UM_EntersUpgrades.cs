/// <summary>
/// Analytics event UM_EntersUpgrades, with the values its callers fill in.
/// </summary>
public class UM_EntersUpgrades
{
}
