// Stand-in for Prime31's GoogleIAB (Google Play billing), written from the game's calls. There is no billing
// service: init answers billingNotSupportedEvent, purchases, inventory queries and consumes fail.
public static class GoogleIAB
{
    public static void init(string publicKey)
    {
        PluginReplies.Post(() => GoogleIABManager.billingNotSupportedEvent?.Invoke("Billing service unavailable"));
    }

    public static void purchaseProduct(string sku)
    {
        PluginReplies.Post(() => GoogleIABManager.purchaseFailedEvent?.Invoke("Billing service unavailable"));
    }

    public static void queryInventory(string[] skus)
    {
        PluginReplies.Post(() => GoogleIABManager.queryInventoryFailedEvent?.Invoke("Billing service unavailable"));
    }

    public static void consumeProduct(string sku)
    {
        PluginReplies.Post(() => GoogleIABManager.consumePurchaseFailedEvent?.Invoke("Item not owned"));
    }

    public static void consumeProducts(string[] skus)
    {
        foreach (string sku in skus)
            consumeProduct(sku);
    }
}
