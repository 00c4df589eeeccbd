/*
 * Shows at most one interstitial per call. It first checks that the device is online and that
 * today's count is below the configured daily cap, then walks the configured network names in
 * order and stops at the first one Show accepts. The day and the count live in PlayerPrefs, so the
 * cap holds across restarts.
 */
using UnityEngine;

/// <summary>
/// Puts an interstitial ad at a placement through the first network in the waterfall that can
/// take it (the order comes from the Fuse configuration), at most m_maxPerDay a day.
/// </summary>
public class WaterFallModel
{
    private const string c_waterfallKey = "Interstitial_waterfall";
    private const string c_maxPerDayKey = "Interstitial_max_per_day";
    private const string c_countKey = "InterstitialsShownToday";
    private const string c_dayKey = "InterstitialsDay";

    private static WaterFallModel ms_instance;

    public static WaterFallModel Instance
    {
        get
        {
            if (ms_instance == null)
            {
                ms_instance = new WaterFallModel();
            }
            return ms_instance;
        }
    }

    public void ShowWaterFallModel(string placement)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }
        // The stored day is the day-of-year number; when it differs from today, the count restarts
        // at 0 before the cap is checked.
        int today = System.DateTime.Now.DayOfYear;
        if (PlayerPrefs.GetInt(c_dayKey, -1) != today)
        {
            PlayerPrefs.SetInt(c_dayKey, today);
            PlayerPrefs.SetInt(c_countKey, 0);
        }
        int shown = PlayerPrefs.GetInt(c_countKey, 0);
        if (shown >= ConfigInt(c_maxPerDayKey, 5))
        {
            return;
        }
        string order = FuseAPI.GetGameConfigurationValue(c_waterfallKey);
        if (string.IsNullOrEmpty(order))
        {
            order = "playhaven,fuseboxx";
        }
        // Names are trimmed and lower-cased, so " PlayHaven" still matches; unknown names are
        // skipped, and when no network shows, the count is not raised.
        foreach (string network in order.Split(','))
        {
            if (Show(network.Trim().ToLower(), placement))
            {
                PlayerPrefs.SetInt(c_countKey, shown + 1);
                return;
            }
        }
    }

    private bool Show(string network, string placement)
    {
        if (network == "playhaven" && PlacementManager.Instance != null)
        {
            PlacementManager.ContentRequest(new PlacementManager.Request() { Placement = placement });
            return true;
        }
        if (network == "fuseboxx" && FuseBoxxManager.Instance.isFuseBoxXInitialized)
        {
            FuseBoxxManager.Instance.OnShowAd();
            return true;
        }
        return false;
    }

    private static int ConfigInt(string key, int defaultValue)
    {
        int value;
        return int.TryParse(FuseAPI.GetGameConfigurationValue(key), out value) ? value : defaultValue;
    }
}
