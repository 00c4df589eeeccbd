/// <summary>
/// Analytics event MONE_Confirmation_UpgradeTank, with the values its callers fill in.
/// </summary>
public class MONE_Confirmation_UpgradeTank
{
    public string Response { get; set; }
}
