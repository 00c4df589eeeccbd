/// <summary>
/// Analytics event MONE_Purchase_Tuneups, with the values its callers fill in.
/// </summary>
public class MONE_Purchase_Tuneups : MONE_Purchase
{
    public int AmountOfTuneups { get; set; }
}
