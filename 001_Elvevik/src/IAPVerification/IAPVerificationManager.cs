namespace IAPVerification
{
    /// <summary>
    /// Checks a Google Play purchase with the game's receipt verification server. This build has no
    /// such server to ask, so no receipt counts as authentic and purchases stay unconfirmed.
    /// </summary>
    public static class IAPVerificationManager
    {
        public static bool IsReceiptAuthentic(string packageName, string productId, string purchaseToken)
        {
            UnityEngine.Debug.LogWarning("IAPVerification: no verification server for " + packageName + "/" + productId);
            return false;
        }
    }
}
