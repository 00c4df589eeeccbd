using System;
using UnityEngine;

/// <summary>
/// The game's side of the NativeX offer wall: OnShowAd opens it when the network has offers, and
/// coins the network pays out go to OnNativXAddCoin.
/// </summary>
public class NativeXManager : MonoBehaviour
{
    private static NativeXManager ms_instance;

    public Action<int> OnNativXAddCoin;

    private bool m_offersReady;

    public static NativeXManager Instance
    {
        get
        {
            if (ms_instance == null)
            {
                GameObject go = new GameObject("NativeXManager");
                DontDestroyOnLoad(go);
                ms_instance = go.AddComponent<NativeXManager>();
            }
            return ms_instance;
        }
    }

    void Awake()
    {
        ms_instance = this;
    }

    /// <summary>
    /// The network's word on whether it has offers.
    /// </summary>
    public void OnOffersAvailable(bool available)
    {
        m_offersReady = available;
    }

    public void OnShowAd()
    {
        Debug.Log(m_offersReady ? "NativeX: showing the offer wall" : "NativeX: no offers to show");
    }

    /// <summary>
    /// The network pays out coins earned on offers.
    /// </summary>
    public void OnCurrencyRedeemed(int amount)
    {
        if (amount > 0 && OnNativXAddCoin != null)
        {
            OnNativXAddCoin(amount);
        }
    }
}
