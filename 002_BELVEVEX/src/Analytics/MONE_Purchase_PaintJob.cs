/// <summary>
/// Analytics event MONE_Purchase_PaintJob, with the values its callers fill in.
/// </summary>
public class MONE_Purchase_PaintJob : MONE_Purchase
{
    public string PaintJobName { get; set; }
}
