/*
 * Chooses which rewarded video provider to show, walking a provider list in order under daily caps
 * stored in PlayerPrefs. The lazily created singleton starts with a built-in list and the saved
 * counters. Once FuseBoxx is initialized, FuseBoxxCofigration replaces the list and caps from
 * FuseAPI game configuration, either in the constructor or through RegisterActions.
 * ShowWatefallRewardModel tries providers until DisplayAd starts one. AdColony shows are counted
 * at once, while FuseBoxx results arrive later through onAdAvailable, which counts them and grants
 * the reward.
 */
using System;
using UnityEngine;

public class WatefallRewardModel
{
    private const string AD_COLONY = "adcolony";
    private const string FUSEBOXX = "fuseboxx";

    private string[] defaultAdSeq = { AD_COLONY, FUSEBOXX };
        
    private string m_fuseboxcount = "FUSEBOX_COUNT_KEY";
    private string m_totaladsalreadydisplayedcount = "TOTAL_ALREADY_DISPLAYED_ADS";
    private string m_purchaseButton = string.Empty;

    private static string FUSEBOXX_MAX_ADS = "max_fuseboxx_videos";
    private static string KEY_SERVER_AD_WATERFALL = "ad_waterfall";
    private static string KEY_SERVER_TOTAL_ADS = "total_ads_display";
    private const string KEY_SAVED_DATE = "date_reward";

    /// <summary>
    /// Total daily cap used before server configuration; the configured value, or 3 if it is
    /// missing, replaces it.
    /// </summary>
    private static int maxAdDisplayCount = 4;
    private static int maxfuxboxadcount = 2;

    /// <summary>
    /// This class only clears it; when it is true, OnRewardReceived grants energy instead of gold.
    /// </summary>
    public static bool IsSuppliesVideo = false;
    private static WatefallRewardModel m_instance;
    private int currentAdProviderIndex;
    private int m_adProviderCnt;
    private int fuseboxadalreadydisplayed;
    private int totaladsalreadydisplayed;
    private string[] serverAdSeq;

    public Action RewardCoins; 
    public Action AdNotAvailable;

    private bool m_IsFuseVedioPlay = false;
    private TwoButtonPopup m_dialog = null;
    private bool m_isInitialize = false;

    private WatefallRewardModel()
    {
        Initilize();

        // If FuseBoxx is not ready yet, RegisterActions must be called later to load the server
        // configuration.
        if (FuseBoxxManager.Instance.isFuseBoxXInitialized && !m_isInitialize)
        {
            FuseBoxxCofigration();
        }       
    }

    public static WatefallRewardModel Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new WatefallRewardModel();
            }
            return m_instance;
        }
    }

    private void Initilize()
    {
        // Here we are using the default value to initialize from start of the game
        // When we retrieve the game config from the fuse server it ll update the values
        serverAdSeq = defaultAdSeq;

        // Fuseboxx displayed
        fuseboxadalreadydisplayed = PlayerPrefs.GetInt(m_fuseboxcount, 0);

        // Total add displayed
        totaladsalreadydisplayed = PlayerPrefs.GetInt(m_totaladsalreadydisplayedcount, 0);
    }

    public void FuseBoxxCofigration()
    {
        // Getting Server Side variables Ad_waterfall and Total Ads to Display
        string adSeq = FuseAPI.GetGameConfigurationValue(KEY_SERVER_AD_WATERFALL);

        if (adSeq == null)
        {
            Debug.Log("Galdera  :adSeq == null");
            // Falls back to the same order as the built-in list when the key is missing.
            adSeq = "adcolony,fuseboxx";
        }


        string totalads = FuseAPI.GetGameConfigurationValue(KEY_SERVER_TOTAL_ADS);

        maxAdDisplayCount = totalads != null ? int.Parse(totalads) : 3;

        Debug.Log("Galdera  :adSeq:" + adSeq);

        string[] arr = adSeq.Split(',');


        Debug.Log("Galdera  :arr:" + string.Join(string.Empty, arr));

        serverAdSeq = null;
        serverAdSeq = Array.ConvertAll<string, string>

        (arr, delegate(string x)
        {

            return x.ToLower();
        });

        Debug.Log("Galdera  :serverAdSeq:" + serverAdSeq);


        // Max FuseBoxx ADS 
        string maxads = FuseAPI.GetGameConfigurationValue(FUSEBOXX_MAX_ADS);
        maxfuxboxadcount = maxads != null ? int.Parse(maxads) : 2;

        Debug.Log("Galdera  :maxfuxboxadcount:" + maxfuxboxadcount);

        Debug.Log("Galdera  :Server Ad Reward Waterfall - Initilize");
        
        foreach (var str in serverAdSeq)
        {
            Debug.Log(str);
        }
        Debug.Log("Galdera  :Server Ad Reward Waterfall - serverAdSeq.Length:" + serverAdSeq.Length);
        Debug.Log("Galdera  :fuseboxadalreadydisplayed:- init" + fuseboxadalreadydisplayed);
        Debug.Log("Galdera  :Total Ad Desplated : " + totaladsalreadydisplayed);

        // The result handler is subscribed only after configuration loads; m_isInitialize then
        // stops the constructor and RegisterActions from configuring again.
        FuseAPI.AdAvailabilityResponse += onAdAvailable;

        m_isInitialize = true;
    }

    private void onAdAvailable(int adavailable,int error)
    {
        
        Debug.Log("Galdera  : 1111111111111111111111111");

        // If fuse not playing then return
        if (!m_IsFuseVedioPlay)
        {
            IsSuppliesVideo = false;
            return;
        }

        Debug.Log("Galdera  : 2222222222222222222222222222");
        // A value of 1 means the ad was shown: both daily counters grow and are saved before the
        // reward is granted; any other value shows a warning popup.
        if (adavailable == 1)
        {
            Debug.Log("Fuseboxx - onAdAvailable- ads displayed");
        
            fuseboxadalreadydisplayed = fuseboxadalreadydisplayed + 1;
            totaladsalreadydisplayed = totaladsalreadydisplayed + 1;

            PlayerPrefs.SetInt(m_fuseboxcount, fuseboxadalreadydisplayed);
            PlayerPrefs.SetInt(m_totaladsalreadydisplayedcount, totaladsalreadydisplayed);
            OnRewardReceived();
        }
        else
        {
            var popup = (SimplePopup)PopupManager.Instance.CreatePopUpMessage("Simple");
            popup.AcceptButton = "id_ok";
            popup.Body = "id_Adcolony_Warning";
            popup.Title = "exit_confirmation_title";
        }

        // Both flags are cleared on either outcome, so later responses are ignored until another
        // FuseBoxx video starts.
        m_IsFuseVedioPlay = false;
        IsSuppliesVideo = false;
                
    }

    public void ShowWatefallRewardModel()
    {
        // Without a network connection nothing is shown and the supplies flag is cleared.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            IsSuppliesVideo = false;
            return;
        }

        Debug.Log("Galdera : cccccccccccccccccccccccccccccccc");

        // Providers are tried in list order until one starts, e.g. with the default list AdColony
        // goes first and FuseBoxx is tried only if AdColony reports no ad displayed.
        if (totaladsalreadydisplayed < maxAdDisplayCount)
        {
            for (int i = 0; i < serverAdSeq.Length; i++)
            {
                Debug.Log("galdera  : Showing ads of:" + serverAdSeq[i]);
                if (DisplayAd(serverAdSeq[i]))
                {
                    break;
                }
            }
        }
        else
        {
            var popup = (SimplePopup)PopupManager.Instance.CreatePopUpMessage("Simple");
            popup.AcceptButton = m_purchaseButton;
            popup.BodyText = Localiser.Instance.GetString("Thanks for viewing the videos. Please come back tomorrow for more.", string.Empty);
            popup.Title = "Offer Limit Reached";
            popup.AcceptButton = "id_ok";

            m_IsFuseVedioPlay = false;
            IsSuppliesVideo = false;
        }
    }

    private bool DisplayAd(string server)
    {
        if (AdcolonyManager.Instance.ShowAdColonyAd != null && server.ToLower().Equals(AD_COLONY))
        {
            Debug.Log("GaldeRa  : erver.ToLower().Equals:" + server.ToLower().Equals(AD_COLONY));
            Debug.Log("GaldeRa  : Adcolony ads displaying");
            AdcolonyManager.Instance.ShowAdColonyAd();
            
            // Only the total counter grows for AdColony; the FuseBoxx counter and its cap are
            // untouched.
            if (AdcolonyManager.adDisplayed)
            {
                totaladsalreadydisplayed = totaladsalreadydisplayed + 1;
                PlayerPrefs.SetInt(m_totaladsalreadydisplayedcount, totaladsalreadydisplayed);

                return true;
            }
           
        }
        else if (FuseBoxxManager.Instance.isFuseBoxXInitialized && server.ToLower().Equals(FUSEBOXX) && (fuseboxadalreadydisplayed < maxfuxboxadcount))
        {
            m_IsFuseVedioPlay = true;
            Debug.Log("Galdera  : ----------FUSE ADD----------");
            FuseBoxxManager.Instance.OnShowAd();
            // Returns true as soon as the video is requested; counting waits for onAdAvailable.
            return true;
        }
        else
        {
            // Reached when the name is not AdColony with a show delegate, or FuseBoxx is not ready
            // or is at its cap (e.g. 2 of 2). The limit popup is shown and false lets the loop try
            // the next provider.
            var popup = (SimplePopup)PopupManager.Instance.CreatePopUpMessage("Simple");
            popup.AcceptButton = m_purchaseButton;
            popup.BodyText = Localiser.Instance.GetString("Thanks for viewing the videos. Please come back tomorrow for more.", string.Empty);
            popup.Title = "Offer Limit Reached";
            popup.AcceptButton = "id_ok";

            IsSuppliesVideo = false;
        }

        return false;
    }

    private void OnRewardReceived()
    {
        Debug.Log("OnRewardReceived - in WatefallRewardModel");

        if (IsSuppliesVideo)
        {
            SuppliesSystem.Instance.IncrementEnergy(PersistentGameData.Instance.EnergyRewardForInvitingAFriend);
            IsSuppliesVideo = false;
        }
        else
        {
            // Non-supplies rewards add gold through AddGold(1, 0) and refresh the toolbar labels
            // if a toolbar exists.
            PersistentGameData.Instance.AddGold(1, 0);
            if (ToolBar.Instance != null)
            {
                ToolBar.Instance.UpdateCashAndGoldLabels();
            }
        }
    }

    private String currentProviderName()
    {
        // Wraps the index to 0 when it runs past the list, e.g. index 2 with two providers returns
        // the first.
        if(currentAdProviderIndex >= serverAdSeq.Length)
        {
            currentAdProviderIndex = 0;
        }
        return serverAdSeq[currentAdProviderIndex];
    }

    public void ManageAdShowCounters()
    {
        //create a date on which we will compare current date to reset daily add show count as 0
        int currentVerificationDate = PlayerPrefs.GetInt(KEY_SAVED_DATE, 0);
       
        // Only the day of the month is stored and compared, and the default 0 never matches, so
        // the first call always resets. For example, a stored 14 with today being the 15th zeroes
        // both counters and stores 15.
        if (currentVerificationDate != DateTime.Now.Day)
        {
            // Reset the values
            PlayerPrefs.SetInt(m_fuseboxcount, 0);
            PlayerPrefs.SetInt(m_totaladsalreadydisplayedcount, 0);
            fuseboxadalreadydisplayed = 0;
            totaladsalreadydisplayed = 0;

            PlayerPrefs.SetInt(KEY_SAVED_DATE, DateTime.Now.Day);
            PlayerPrefs.Save();

            Debug.Log("Galdera Day Over - All data reset");

            Debug.Log("Galdera fuseboxadalreadydisplayed - DisplayAd:" + fuseboxadalreadydisplayed);
        }
    }

    public void RegisterActions()
    {
        if (!m_isInitialize && FuseBoxxManager.Instance.isFuseBoxXInitialized)
        {
            FuseBoxxCofigration();
        }
    }

    public void UnRegisterActions() 
    {
        // m_isInitialize stays true, so a later RegisterActions call does not subscribe again.
        FuseAPI.AdAvailabilityResponse -= onAdAvailable;
    }
}
