/// <summary>
/// Analytics event APP_IsHospitable, with the values its callers fill in.
/// </summary>
public class APP_IsHospitable
{
    public bool IsHospitable { get; set; }
}
