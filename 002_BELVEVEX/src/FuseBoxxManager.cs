using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's side of the Fuse (FuseBoxx) service: a session started by initialize, the game
/// configuration it brings (store prices and ad settings), and its reward videos.
/// </summary>
public class FuseBoxxManager : MonoBehaviour
{
    private static FuseBoxxManager ms_instance;

    private bool m_sessionRequested;
    private Dictionary<string, string> m_gameData;

    /// <summary>
    /// The session has started, so the configuration and ads can be asked for.
    /// </summary>
    public bool isFuseBoxXInitialized { get; private set; }

    /// <summary>
    /// The server's game configuration, null until it has come.
    /// </summary>
    public Dictionary<string, string> getAllGameData { get { return m_gameData; } }

    /// <summary>
    /// The store prices have been taken from the configuration.
    /// </summary>
    public bool PricingInit { get; set; }

    public static FuseBoxxManager Instance
    {
        get
        {
            if (ms_instance == null)
            {
                GameObject go = new GameObject("FuseBoxxManager");
                DontDestroyOnLoad(go);
                ms_instance = go.AddComponent<FuseBoxxManager>();
            }
            return ms_instance;
        }
    }

    void Awake()
    {
        ms_instance = this;
    }

    public void initialize()
    {
        m_sessionRequested = true;
    }

    /// <summary>
    /// The service's word that the session asked for by initialize has started.
    /// </summary>
    public void OnSessionStarted()
    {
        if (m_sessionRequested)
        {
            isFuseBoxXInitialized = true;
            WatefallRewardModel.Instance.RegisterActions();
        }
    }

    /// <summary>
    /// The service's game configuration has arrived.
    /// </summary>
    public void OnGameConfigurationReceived(Dictionary<string, string> gameData)
    {
        m_gameData = gameData;
        PricingInit = false;
    }

    /// <summary>
    /// Asks for a reward video; the answer comes through FuseAPI.AdAvailabilityResponse.
    /// </summary>
    public void OnShowAd()
    {
        if (!isFuseBoxXInitialized)
        {
            Debug.Log("FuseBoxx: no session, no video");
        }
    }
}
