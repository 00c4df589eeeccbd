using System;
using UnityEngine;

/// <summary>
/// The game's side of AdColony reward videos: ShowAdColonyAd is there only while the network has a
/// video ready; a video watched to the end pays gold, or supplies when it was asked for from the
/// supplies popup.
/// </summary>
public class AdcolonyManager : MonoBehaviour
{
    [SerializeField] private int m_goldPerVideo = 1;

    private static AdcolonyManager ms_instance;

    public event Action<int> OnAddGold;

    public Action ShowAdColonyAd;

    /// <summary>
    /// A video started on the last ShowAdColonyAd.
    /// </summary>
    public static bool adDisplayed;

    /// <summary>
    /// The next video is watched for supplies.
    /// </summary>
    public static bool bfromsupplies;

    public static AdcolonyManager Instance
    {
        get
        {
            if (ms_instance == null)
            {
                GameObject go = new GameObject("AdcolonyManager");
                DontDestroyOnLoad(go);
                ms_instance = go.AddComponent<AdcolonyManager>();
            }
            return ms_instance;
        }
    }

    void Awake()
    {
        ms_instance = this;
    }

    /// <summary>
    /// The network's word on whether a video is ready.
    /// </summary>
    public void OnVideoAvailabilityChange(bool available)
    {
        ShowAdColonyAd = available ? new Action(PlayVideo) : null;
    }

    private void PlayVideo()
    {
        adDisplayed = true;
        ShowAdColonyAd = null;
    }

    /// <summary>
    /// The network's word that the video ended; only one watched through pays.
    /// </summary>
    public void OnVideoFinished(bool watched)
    {
        adDisplayed = false;
        if (watched)
        {
            if (bfromsupplies)
            {
                PersistentGameObject.Instance.AdRewardData.Reward(AdvertRewardData.RewardType.Energy);
            }
            else if (OnAddGold != null)
            {
                OnAddGold(m_goldPerVideo);
            }
        }
        bfromsupplies = false;
        WatefallRewardModel.IsSuppliesVideo = false;
    }
}
