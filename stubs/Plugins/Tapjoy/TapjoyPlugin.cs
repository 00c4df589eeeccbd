// Stand-in for Tapjoy's TapjoyPlugin, written from the game's calls. There is no Tapjoy service: connecting,
// reading and spending points and fetching a full-screen ad all fail. The answers are plain delegates so that a
// test can raise one itself.
using System;
using Ext.Tapjoy;

public static class TapjoyPlugin
{
    public static Action connectCallSucceeded;
    public static Action connectCallFailed;
    public static Action<int> getTapPointsSucceeded;
    public static Action getTapPointsFailed;
    public static Action<int> spendTapPointsSucceeded;
    public static Action spendTapPointsFailed;
    public static Action<TapjoyViewType> viewClosed;
    public static Action getFullScreenAdSucceeded;
    public static Action getFullScreenAdFailed;

    public static void RequestTapjoyConnect(string appID, string secretKey)
    {
        PluginReplies.Post(() => connectCallFailed?.Invoke());
    }

    public static void GetTapPoints()
    {
        PluginReplies.Post(() => getTapPointsFailed?.Invoke());
    }

    public static void SpendTapPoints(int points)
    {
        PluginReplies.Post(() => spendTapPointsFailed?.Invoke());
    }

    public static void GetFullScreenAd()
    {
        PluginReplies.Post(() => getFullScreenAdFailed?.Invoke());
    }

    public static void ShowFullScreenAd()
    {
    }
}
