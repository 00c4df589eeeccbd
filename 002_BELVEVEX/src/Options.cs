/*
 * Runs the options screen of the frontend. When the screen is enabled, it copies the saved music,
 * sound, tilt and cloud settings and the account names onto paired on/off button objects. Each
 * click handler flips one setting and then shows the matching half of its pair again. EnableScreen
 * subscribes to the supplies system's unlimited-supplies event and DisableScreen removes that
 * subscription, so the two must be called in pairs. Update polls the Facebook login state every
 * frame to show or hide the Facebook button. Other handlers open the Android email composer, send
 * rotating invite keys to the social manager, reward successful invites with energy, and start a
 * purchase restore.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Elvevik.MGS.MGSClient;

/// <summary>
/// Script for Options screen
/// </summary>
public class Options : MonoBehaviour, IFrontendScreen 
{
	/// <summary>
	/// This button is active only while the user is logged in to Facebook, and it is kept in step
	/// with m_FacebookEnable.
	/// </summary>
	[SerializeField] private GameObject m_facebookButton = null;
	[SerializeField] private GameObject m_RestoreButton = null;
	[SerializeField] private UILabel m_facebookUserNameLabel = null;
	[SerializeField] private UILabel m_gameCenterUserNameLabel = null;
	
	/// <summary>
	/// Each setting has an On and an Off object. The code always sets them from the same stored
	/// value with opposite flags, so exactly one object of each pair is visible.
	/// </summary>
	[SerializeField] private GameObject m_musicBtnOn = null;
	[SerializeField] private GameObject m_musicBtnOff = null;
	[SerializeField] private GameObject m_soundBtnOn = null;
	[SerializeField] private GameObject m_soundBtnOff = null;
	[SerializeField] private GameObject m_tiltBtnOn = null;
	[SerializeField] private GameObject m_tiltBtnOff = null;
	[SerializeField] private GameObject m_iCloudBtnOn = null;
	[SerializeField] private GameObject m_iCloudBtnOff = null;

	/// <summary>
	/// RefreshVIPSuppliesBanner shows one of these two banner roots according to the VIP flag.
	/// </summary>
	[SerializeField] private GameObject m_nonVIPBannerRoot = null;
	[SerializeField] private GameObject m_vipBannerRoot = null;

    /// <summary>
    /// Holds the login state last applied to m_facebookButton. Update compares it with the live
    /// state and touches the button only when the two differ.
    /// </summary>
    private bool m_FacebookEnable = false;

	/// <summary>
	/// The subject goes through Localiser.GetString before use.
	/// </summary>
	[SerializeField]
	private string m_problemSubjectText = "Armourgeddon - Report a Problem";
	
	[SerializeField]
	private string m_problemEmailAddress = "support@studio.example";
	
	[SerializeField]
	private string m_featureSubjectText = "Armourgeddon - Request a Feature";
	
	[SerializeField]
	private string m_featureEmailAddress = "support@studio.example";
	
	[SerializeField] private GameObject m_vipRoot  = null;
	[SerializeField] private GameObject m_unlimitedSuppliesRoot  = null;

    /// <summary>
    /// While not None, this blocks a second report or feature request. OnMailComposerFinished sets
    /// it back to None.
    /// </summary>
    private enum EmailState
	{
		None,
		ReportingProblem,
		RequestingFeature
	}

	EmailState m_emailState;
	
	/// <summary>
	/// The setup parameters are not used. The cloud toggle reads SDDPrefs rather than
	/// PersistentGameData, so it is set even when PersistentGameData is missing.
	/// </summary>
	public void EnableScreen(IScreenSetupParams setupParams)
    {
        if (AnalyticsManager.Instance != null)
            AnalyticsManager.Instance.LogEvent<UM_EntersOptions>(new UM_EntersOptions());

		gameObject.SetActive(true);
		
		if(SDFacebook.Instance != null)
		{
			m_facebookUserNameLabel.text = SDFacebook.Instance.UserName;
		}

		if(PersistentGameData.Instance != null)
		{
			m_gameCenterUserNameLabel.text = PersistentGameData.Instance.PlayerName;
			m_musicBtnOn.SetActive(PersistentGameData.Instance.MusicEnabled);
			m_musicBtnOff.SetActive(!PersistentGameData.Instance.MusicEnabled);
			m_soundBtnOn.SetActive(PersistentGameData.Instance.SFXEnabled);
			m_soundBtnOff.SetActive(!PersistentGameData.Instance.SFXEnabled);
			m_tiltBtnOn.SetActive(PersistentGameData.Instance.GarageTiltEnabled);
			m_tiltBtnOff.SetActive(!PersistentGameData.Instance.GarageTiltEnabled);
			
		}
		
		// DisableScreen removes this handler. Enabling twice without disabling in between adds it
		// twice, and each supplies change then refreshes the banner twice.
		SuppliesSystem.Instance.OnUnlimitedSuppliesChange += OnUnlimitedSuppliesChanged;
		// The event fires only on later changes, so the banners are brought up to date here first.
		RefreshVIPSuppliesBanner();

		//Set correct Cloud state
		m_iCloudBtnOn.SetActive(SDDPrefs.UseCloud);
		m_iCloudBtnOff.SetActive(!SDDPrefs.UseCloud);
		
		if(SDFacebook.Instance != null)
		{
            m_FacebookEnable = SDFacebook.Instance.IsLoggedIn;
		}
		else
		{
            m_FacebookEnable = false;
		}
		
		if(m_facebookButton != null)
			m_facebookButton.SetActive(m_FacebookEnable);

	}

    /// <summary>
    /// Polling catches logins and logouts that happen while the screen is open, including the
    /// logout that LogoutFacebook requests.
    /// </summary>
    private void Update()
    {
        if (SDFacebook.Instance != null && m_FacebookEnable != SDFacebook.Instance.IsLoggedIn && m_facebookButton != null)
        {
            this.m_FacebookEnable = SDFacebook.Instance.IsLoggedIn;
            m_facebookButton.SetActive(m_FacebookEnable);
        }
    }
	
	public void EnterScreen()
    {
	}
	
	public void ExitScreen()
    {
    }
			
	public void DisableScreen()
    {
		SuppliesSystem.Instance.OnUnlimitedSuppliesChange -= OnUnlimitedSuppliesChanged;

        this.gameObject.SetActive(false);
    }
	
	public void PlayEnterAnimation()
	{
	}
	
	public void PlayExitAnimation()
	{
	}

    //获取邀请朋友key，用于获得邀请奖励
    public static string GetRandomInviteKey()
    {
        // The keys cycle through INVITE_1 to INVITE_5 in order and are not random. With nothing
        // stored, the counter defaults to 1, the method returns "INVITE_1" and stores 2. After
        // "INVITE_5" the counter reaches 6 and wraps to 1. Every invite method shares this one
        // counter.
        int key = SecurePrefs.GetInt("TwitterShareInt", 1);

        string keyname = "INVITE_" + key;

        key++;

        if (key > 5)
        {
            key = 1;
        }

        SecurePrefs.SetInt("TwitterShareInt", key);

        return keyname;
    }
	
	/// <summary>
	/// The flag is ignored, and the refresh reads the current state itself.
	/// </summary>
	void OnUnlimitedSuppliesChanged(bool hasUnlimitedSupplies)
	{
		RefreshVIPSuppliesBanner(); 
	}
	
	/// <summary>
	/// A non-VIP player sees m_vipRoot and the non-VIP banner. A VIP player without unlimited
	/// supplies sees m_unlimitedSuppliesRoot instead of m_vipRoot. A VIP player with unlimited
	/// supplies sees m_vipRoot again. No singleton here is null-checked.
	/// </summary>
	void RefreshVIPSuppliesBanner()
	{
		m_vipRoot.SetActive(!PersistentGameData.Instance.IsVIP || SuppliesSystem.Instance.HasUnlimitedSupplies() == true);
		m_unlimitedSuppliesRoot.SetActive(PersistentGameData.Instance.IsVIP && !SuppliesSystem.Instance.HasUnlimitedSupplies());
		
		m_nonVIPBannerRoot.SetActive(!PersistentGameData.Instance.IsVIP);
		m_vipBannerRoot.SetActive(PersistentGameData.Instance.IsVIP);
	}
	
	void OnMusicClicked(GameObject button)
	{
		if(PersistentGameData.Instance != null)
		{
			PersistentGameData.Instance.MusicEnabled = !PersistentGameData.Instance.MusicEnabled;
			
			// The music's Tier parameter is the clamped unlocked tier plus one, so tier 0 sends 1.
			// The ambiance volume is set to 0 at the same time.
			if (PersistentGameData.Instance.MusicEnabled)
            {
                AudioManager.PlayMenuMusic();
				int currentTier = PersistentGameData.Instance.ClampedUnlockedTier;
				AudioManager.UpdateSound("FE_Music", "Tier", (currentTier + 1), null);
				AudioManager.SetSoundVolume("AMB/Ambiance", 0f);
            }
			else
            {
                AudioManager.StopMenuMusic(true);
            }
			
			m_musicBtnOn.SetActive(PersistentGameData.Instance.MusicEnabled);
			m_musicBtnOff.SetActive(!PersistentGameData.Instance.MusicEnabled);
			
			if (AnalyticsManager.Instance != null)
            {
                AnalyticsManager.Instance.LogEvent<GAME_MusicButtonToggled>(new GAME_MusicButtonToggled() { On = PersistentGameData.Instance.MusicEnabled });
            }
		}
	}
	
	void OnSoundClicked(GameObject button)
	{
		if(PersistentGameData.Instance != null)
		{
			PersistentGameData.Instance.SFXEnabled = !PersistentGameData.Instance.SFXEnabled;
			
			m_soundBtnOn.SetActive(PersistentGameData.Instance.SFXEnabled);
			m_soundBtnOff.SetActive(!PersistentGameData.Instance.SFXEnabled);
			
			if (AnalyticsManager.Instance != null)
            {
                AnalyticsManager.Instance.LogEvent<GAME_SoundButtonToggled>(new GAME_SoundButtonToggled() { On = PersistentGameData.Instance.SFXEnabled });
            }
		}
	}
	
	void OnTiltClicked(GameObject button)
	{
		if(PersistentGameData.Instance != null)
		{
			PersistentGameData.Instance.GarageTiltEnabled = !PersistentGameData.Instance.GarageTiltEnabled;
			
			m_tiltBtnOn.SetActive(PersistentGameData.Instance.GarageTiltEnabled);
			m_tiltBtnOff.SetActive(!PersistentGameData.Instance.GarageTiltEnabled);
		
			// The free-look popup appears only when tilt is switched on, not when it is switched
			// off.
			if (PersistentGameData.Instance.GarageTiltEnabled)
            {
                SimplePopup popup = PopupManager.Instance.CreatePopUpMessage("Simple") as SimplePopup;
                popup.Title = "id_options_free_look";
                popup.Body = "id_free_look_popup";
            }
			
			// The panels are refreshed after child objects have been activated or deactivated.
			Utilities.RefreshPanels(gameObject);
		}
	}
	
	void OnICloudClicked(GameObject button)
	{
		SDDPrefs.UseCloud = !SDDPrefs.UseCloud;
		
		m_iCloudBtnOn.SetActive(SDDPrefs.UseCloud);
		m_iCloudBtnOff.SetActive(!SDDPrefs.UseCloud);
		
		Utilities.RefreshPanels(gameObject);
	}
	
	void OnCreditsClicked(GameObject button)
	{
		if(FrontendManager.Instance != null)
		{
			FrontendManager.Instance.Goto("Credits");
		}
	}
	
	void OnTermsClicked(GameObject button)
	{
		if(FrontendManager.Instance != null)
		{
			FrontendManager.Instance.Goto("TOS");
		}
	}
	
	void OnReportAProblemClicked(GameObject button)
	{
		if( m_emailState != EmailState.None )
			return;

        if (AnalyticsManager.Instance != null)
            AnalyticsManager.Instance.LogEvent<GAME_ReportAProblemPressed>(new GAME_ReportAProblemPressed());
		
		// If no composer is available, an error popup is shown instead and no subscription is
		// made.
		if(EtceteraAndroid.isEmailComposerAvailable())
		{
            if(Debug.isDebugBuild)
            {
                Debug.Log("ALEX:!!!!!!!!!!!!!!!!!OnReportAProblemClicked");
            }
            // The state is set and the callback subscribed before the composer opens, so
            // OnMailComposerFinished can unsubscribe itself.
            m_emailState = Options.EmailState.ReportingProblem;
            EtceteraAndroidManager.promptFinishedWithTextEvent += OnMailComposerFinished;
			
			// The body is pre-filled with the OS and device model from GetDeviceInfoForProblem.
			EtceteraAndroid.showEmailComposer(m_problemEmailAddress, Localiser.Instance.GetString(m_problemSubjectText), GetDeviceInfoForProblem(), false);
		}
		else
		{
            SimplePopup popup = PopupManager.Instance.CreatePopUpMessage("Simple", true) as SimplePopup;

            if (popup != null)
            {
                popup.Title = "id_error";
                popup.Body = "id_invite_a_friend_mail_composer_not_availalble";
            }
		}
		
		m_emailState = Options.EmailState.None;
	}
	
	void OnRequestAFeatureClicked(GameObject button)
	{		
		if( m_emailState != EmailState.None )
			return;

        if (AnalyticsManager.Instance != null)
            AnalyticsManager.Instance.LogEvent<GAME_GotAnIdeaTapped>(new GAME_GotAnIdeaTapped());
	
		if(EtceteraAndroid.isEmailComposerAvailable())
		{
            if(Debug.isDebugBuild)
            {
                Debug.Log("ALEX:!!!!!!!!!!!!!!!!!OnRequestAFeatureClicked");
            }
            m_emailState = Options.EmailState.RequestingFeature;
            EtceteraAndroidManager.promptFinishedWithTextEvent += OnMailComposerFinished;

			// A feature request opens with an empty body.
			EtceteraAndroid.showEmailComposer(m_featureEmailAddress, Localiser.Instance.GetString(m_featureSubjectText), string.Empty, false);
		}
		else
		{
            SimplePopup popup = PopupManager.Instance.CreatePopUpMessage("Simple", true) as SimplePopup;

            if (popup != null)
            {
                popup.Title = "id_error";
                popup.Body = "id_invite_a_friend_mail_composer_not_availalble";
            }
		}
		
		m_emailState = Options.EmailState.None;
	}
	
	void OnInviteMailClicked(GameObject button)
	{
        // Each invite call draws the next key from GetRandomInviteKey and so moves the shared
        // rotation forward by one.
        MonoSingleton<Elvevik.Social.SocialManager>.Instance.InviteViaEmail(GetRandomInviteKey(), new System.Action<bool, Elvevik.Social.SocialMethod>(InviteResult));
	}
	
	void OnInviteMessageClicked(GameObject button)
	{
		MonoSingleton<Elvevik.Social.SocialManager>.Instance.InviteViaIMessage(GetRandomInviteKey(), new System.Action<bool, Elvevik.Social.SocialMethod>(InviteResult));
	}
	
	void OnInviteTwitterClicked(GameObject button)
	{
		MonoSingleton<Elvevik.Social.SocialManager>.Instance.InviteViaTwitter(GetRandomInviteKey(), new System.Action<bool, Elvevik.Social.SocialMethod>(InviteResult));
	}
	
	void OnInviteFacebookClicked(GameObject button)
	{
		MonoSingleton<Elvevik.Social.SocialManager>.Instance.InviteViaFacebook(GetRandomInviteKey(), new System.Action<bool, Elvevik.Social.SocialMethod>(InviteResult));
	}
	
	void OnShowMeClicked(GameObject button)
	{
		PopupManager.Instance.CreatePopUpMessage("VIPPopup");
	}
	
	void OnGoToStoreClicked(GameObject button)
	{
		FrontendManager.Instance.Goto("Store");
	}

    string GetDeviceInfoForProblem()
    {
        // The result has the form "OS: <operating system>" and "Device: <model>", on two lines
        // separated by CRLF.
        string osInfo = SystemInfo.operatingSystem;
        string deviceInfo = SystemInfo.deviceModel;

        String infoString = string.Format("OS: {0}\r\nDevice: {1}", osInfo, deviceInfo);
        return infoString;
    }
	
	void LogoutFacebook(GameObject button)
	{
		// This logs out of both Facebook and the MGS client. The button is then hidden by Update
		// once IsLoggedIn turns false.
		if(SDFacebook.Instance != null)
		{
			SDFacebook.Instance.RequestLogout();
            MGS.Instance.Logout();

            SimplePopup popup = PopupManager.Instance.CreatePopUpMessage("Simple", true) as SimplePopup;

            if (popup != null)
            {
                popup.Title = "id_options_title";
                popup.BodyText = Localiser.Instance.GetString("id_facebook_logged_out");
            }
		}
	}

    void OnRestorePurchasesClicked(GameObject button)
    {
        // This static flag on PopupManager stops a second restore. It is raised before the
        // connectivity and store checks, so it is set on every path through this method.
        if (!PopupManager.m_ISRestoreCall)
        {
            PopupManager.m_ISRestoreCall = true;
            if (CheckInterNet.CheckForInternetConnection())
            {
                // A restore is started only when the store has initialised. Otherwise the player
                // is told to visit the store.
                if (Elvevik.iAP.Store.Instance.IsInitalised)
                {
                    Debug.Log("Robin  : OnRestorePurchasesClicked ---- " + PopupManager.m_ISRestoreCall);
                    IAPManager.Instance.RestoreCompletedTransactions();
                }
                else if (!Elvevik.iAP.Store.Instance.IsInitalised)
                {
                    SimplePopup popup = PopupManager.Instance.CreatePopUpMessage("Simple") as SimplePopup;
                    popup.AcceptButton = "Ok";
                    popup.BodyText = "Please visit store to see your previous purchasees";
                    popup.Title = "RESTORE!";
                }
            }
            else
            {
                SimplePopup popup = PopupManager.Instance.CreatePopUpMessage("Simple") as SimplePopup;
                popup.AcceptButton = "Ok";
                popup.Title = "id_error";
                popup.Body = "id_network_not_available";
            }
        }
    }
	
	void InviteResult(bool success, Elvevik.Social.SocialMethod shareType)
	{
		// A failed invite changes nothing.
		if(success)
		{
            // The invite is counted before CanInviteFriend runs, so the check sees the new total
            // and energy is granted only while that check passes.
            PersistentGameData.Instance.InvitedFriends(shareType, 1);

            if (PersistentGameData.Instance.CanInviteFriend(shareType))
			{
				SuppliesSystem.Instance.IncrementEnergy(PersistentGameData.Instance.EnergyRewardForInvitingAFriend);

                if (Debug.isDebugBuild)
                {
                    Debug.Log("ALEX::InviteResult");
                }

                // Mail, iMessage and Facebook invites get the delayed thank-you popup. Any other
                // method, such as Twitter, gets the energy without a popup.
                if (shareType == Elvevik.Social.SocialMethod.Mail || shareType == Elvevik.Social.SocialMethod.iMessage 
                    || shareType == Elvevik.Social.SocialMethod.Facebook)
                {
                    if (Debug.isDebugBuild)
                    {
                        Debug.Log("ALEX::InviteResult MAIL");
                    }
                    StartCoroutine(DelayPopUp());
                }
			}
		}
	}

    IEnumerator DelayPopUp()
    {
        // The thank-you popup waits two seconds after the reward is granted.
        yield return new WaitForSeconds(2.0f);
        DisplayIntivePopup();
    }

    void DisplayIntivePopup()
    {
        SimplePopup popup = PopupManager.Instance.CreatePopUpMessage("Simple", true) as SimplePopup;

        if (popup != null)
        {
            popup.Title = "id_invite_a_friend_title";
            // The energy reward amount is formatted into the localised thank-you string.
            popup.BodyText = string.Format(Localiser.Instance.GetString("id_invite_a_friend_thank_you"), PersistentGameData.Instance.EnergyRewardForInvitingAFriend);
        }
    }
	
	void OnMailComposerFinished(string result)
	{
        if (Debug.isDebugBuild)
        {
            Debug.Log("ALEX::OnMailComposerFinished Sucess ");
        }

        // The handler unsubscribes itself, so it runs once per composer request. The result string
        // is not used.
        EtceteraAndroidManager.promptFinishedWithTextEvent -= OnMailComposerFinished;
		m_emailState = Options.EmailState.None;
		
		m_emailState = Options.EmailState.None;
		
		m_emailState = Options.EmailState.None;
	}
}
