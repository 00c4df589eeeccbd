/// <summary>
/// Analytics event APP_SupportsCharity, with the values its callers fill in.
/// </summary>
public class APP_SupportsCharity
{
    public bool SupportsCharity { get; set; }
}
