/// <summary>
/// Analytics event UM_EntersPersonalise, with the values its callers fill in.
/// </summary>
public class UM_EntersPersonalise
{
}
