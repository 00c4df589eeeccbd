/// <summary>
/// Analytics event MONE_Purchase_Camo, with the values its callers fill in.
/// </summary>
public class MONE_Purchase_Camo : MONE_Purchase
{
    public string CamoName { get; set; }
}
