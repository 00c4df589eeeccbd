/// <summary>
/// Analytics event UM_EntersArmsDealer, with the values its callers fill in.
/// </summary>
public class UM_EntersArmsDealer
{
}
