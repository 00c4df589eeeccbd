using System;
using UnityEngine;

/// <summary>
/// The studio's mobile analytics client: events of a name, ';'-separated fields and a currency
/// movement (type "1" gold, "3" cash, amount, balance after), stamped with the game's id, version
/// and the time, and written to the log. Also carries the challenge details the battle reports.
/// </summary>
public class RalletecMobileAnalyticsManager
{
    private static RalletecMobileAnalyticsManager ms_instance;

    private string m_gameVersion = string.Empty;
    private string m_gameId = string.Empty;

    public static bool ISChallengeMode;
    public static string localPlayerPoint;
    public static string RemontPlayerPoint;

    public static void Initialize(string gameVersion, string gameId)
    {
        getInstance().m_gameVersion = gameVersion;
        ms_instance.m_gameId = gameId;
    }

    public static RalletecMobileAnalyticsManager getInstance()
    {
        if (ms_instance == null)
        {
            ms_instance = new RalletecMobileAnalyticsManager();
        }
        return ms_instance;
    }

    public void SendEvent(string eventName, string fields, string currencyType, string amount, string balance)
    {
        string record = string.Join("|", new string[] { m_gameId, m_gameVersion, DateTime.UtcNow.ToString("o"), eventName, fields, currencyType, amount, balance });
        Debug.Log("RalletecAnalytics " + record);
    }
}
