/// <summary>
/// Analytics event UM_EntersWarRoom, with the values its callers fill in.
/// </summary>
public class UM_EntersWarRoom
{
}
