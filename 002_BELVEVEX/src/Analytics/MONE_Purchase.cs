/// <summary>
/// Analytics event MONE_Purchase, with the values its callers fill in.
/// </summary>
public class MONE_Purchase
{
    public int Cost { get; set; }
    public string CurrencyUsed { get; set; }
    public int Cash { get; set; }
    public int Gold { get; set; }
    public int PlayerLevel { get; set; }
}
