/// <summary>
/// Analytics event UM_EntersMyTanks, with the values its callers fill in.
/// </summary>
public class UM_EntersMyTanks
{
}
