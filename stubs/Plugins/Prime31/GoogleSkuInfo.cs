// Stand-in for Prime31's GoogleSkuInfo, written from the game's calls: a product as the store lists it.
public class GoogleSkuInfo
{
    public string productId;
    public string price;
}
