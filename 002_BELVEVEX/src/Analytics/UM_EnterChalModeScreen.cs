/// <summary>
/// Analytics event UM_EnterChalModeScreen, with the values its callers fill in.
/// </summary>
public class UM_EnterChalModeScreen
{
}
