// Stand-in for Prime31's GooglePurchase, written from the game's calls: one purchase as Google Play reports it.
public class GooglePurchase
{
    public string packageName;
    public string productId;
    public string purchaseToken;
    public GooglePurchaseState purchaseState;
}
