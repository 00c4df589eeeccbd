/// <summary>
/// Analytics event UM_EntersHanger, with the values its callers fill in.
/// </summary>
public class UM_EntersHanger
{
}
