/// <summary>
/// Analytics event MONE_Purchase_iAP, with the values its callers fill in.
/// </summary>
public class MONE_Purchase_iAP
{
    public string SubID { get; set; }
    public string PackageID { get; set; }
    public string CurrencyBought { get; set; }
    public int CashBeforePurchase { get; set; }
    public int GoldBeforePurchase { get; set; }
    public string RealCurrencyUsed { get; set; }
    public double RealMoneyPaid { get; set; }
    public string Result { get; set; }
}
