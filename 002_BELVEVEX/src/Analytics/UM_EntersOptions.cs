/// <summary>
/// Analytics event UM_EntersOptions, with the values its callers fill in.
/// </summary>
public class UM_EntersOptions
{
}
