/// <summary>
/// Analytics event SWRVE_NewUser, with the values its callers fill in.
/// </summary>
public class SWRVE_NewUser
{
}
