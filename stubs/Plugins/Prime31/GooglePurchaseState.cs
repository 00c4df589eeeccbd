// Stand-in for Prime31's GooglePurchaseState, written from the game's calls.
public enum GooglePurchaseState
{
    Purchased,
    Canceled,
    Refunded
}
