/// <summary>
/// Opens the arms dealer on a tank offered at a discount (the fraction off).
/// </summary>
public class ArmsDealerSetupParams : IScreenSetupParams
{
    public string SaleTank { get; set; }

    public float PercentageSale { get; set; }
}
