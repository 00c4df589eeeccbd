/// <summary>
/// Analytics event MONE_Purchase_Tank, with the values its callers fill in.
/// </summary>
public class MONE_Purchase_Tank : MONE_Purchase
{
    public string TankName { get; set; }
}
