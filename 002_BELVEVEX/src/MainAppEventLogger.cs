/*
 * Reports app lifecycle, journey, review-prompt, invite and user-id changes to AnalyticsManager.
 * Start sends two launch events describing the app and device, then hooks the handlers onto the
 * social, journey and prefs events. Every handler checks for the analytics singleton again when it
 * fires, so a missing manager just skips the event. The pause, resume and quit events come from
 * Unity's own callbacks, and some of them attach the current screen name and the session time.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;


public class MainAppEventLogger : MonoBehaviour 
{
	
	void Start ()
	{
		UnityEngine.Debug.Log("MainAppEventLogger->Start");
        // The launch events are sent only if analytics exists when Start runs. The event hookups
        // below do not depend on it.
        if ((AnalyticsManager.Instance != null))
        {
            AnalyticsManager.Instance.LogEvent(new APP_StartEvent 
            {
                AppGenuine = Application.genuine,
                BuildVersion = AppContext.Instance == null ? "Unknown" : AppContext.Instance.CurrentVersion,
                IsHospitable = DeviceChecker.JailBroken,
                Locale = Application.systemLanguage.ToString(),
                OSVersion = SystemInfo.operatingSystem,
                SupportsCharity = DeviceChecker.SupportsCharity,
                Model = SystemInfo.deviceModel,
                EntersSH = DeviceChecker.EntersSH,
                TimeZone = IntrospectionForAnalytics.TimeZoneName});
            

            AnalyticsManager.Instance.LogEvent(new Host_Config
            {
                Model = SystemInfo.deviceModel,
                AudioOff = IntrospectionForAnalytics.IsSystemAudioMuted,
                AudioRouting = IntrospectionForAnalytics.IsHeadsetPluggedIn,
                UserMusic = UNPCommon.IsMusicPlaying(),
                FreeRAM = IntrospectionForAnalytics.KbFreeRAM / 1024,
                MbFree = IntrospectionForAnalytics.MbFreeStore,
                MbTotal = IntrospectionForAnalytics.MbTotalStore
            });

        }

		// The share and journey handlers are attached only when the journey manager exists, and
		// the share event is reached through SocialManager.
		if(WTFJourneyManager.Instance != null)
		{
            global::Elvevik.Social.SocialManager.Instance.OnShareResult += OnSocialShare;	
			WTFJourneyManager.Instance.OnJourneyComplete += OnJourneyComplete;
			WTFJourneyManager.Instance.OnJourneyStarted += OnJourneyStarted;
		}

        // The user-id replacement hook is attached unconditionally, and it reports both the old
        // and the new id.
        SDDPrefs.OnUserIdReplace += HandleSDDPrefsOnUserIdReplace;

	}

    void HandleSDDPrefsOnUserIdReplace(string oldId, string newId)
    {
        if (AnalyticsManager.Instance != null)
        {
            AnalyticsManager.Instance.LogEvent(new APP_UserIDOverwritten
            {
                NewUserId = newId,
                OldUserId = oldId
            });
        }
    }

	void OnJourneyComplete (Journey journey)
	{
        if (AnalyticsManager.Instance != null)
        {
            // Level and energy are read at the moment the journey finishes, not carried over from
            // when it started.
            AnalyticsManager.Instance.LogEvent(new GAME_JourneyCompleted
            {
                JourneyName = journey.name,
                PlayerLevel = PersistentGameData.Instance.PlayerLevel,
                CurrentSupplies = SuppliesSystem.Instance.CurrentEnergy
            });
            

        }
	}

	void OnJourneyStarted (Journey journey)
	{
        if (AnalyticsManager.Instance != null)
		{
            AnalyticsManager.Instance.LogEvent(new GAME_JourneyStarted 
			{
                JourneyName = journey.name,
                PlayerLevel = PersistentGameData.Instance.PlayerLevel,
                CurrentSupplies = SuppliesSystem.Instance.CurrentEnergy
			});
		}
	}

	void OnAlertButtonClicked(string buttonString)
	{
        if (AnalyticsManager.Instance != null)
		{
            int currentTier = PersistentGameData.Instance.CurrentUnlockedTier;
            List<LadderData> ladders = PersistentGameObject.Instance.LadderManager.Ladders;
            // FirstOrDefault yields null when no campaign ladder matches the current tier, and the
            // ladder id is then left empty.
            LadderData campaignLadder = ladders.FirstOrDefault(data => data.LadderType == LadderData.LadderMissionType.Campaign && data.Tier == currentTier);
            string ladderID = campaignLadder != null ? campaignLadder.LadderID : string.Empty;

            AnalyticsManager.Instance.LogEvent(new App_AskedForReview
			{
				ButtonPressed = buttonString,
                PlayerLevel = PersistentGameData.Instance.PlayerLevel,
                CurrentTier = currentTier,
                CurrentTierMission = PersistentGameData.Instance.GetCurrentMissionForLadder(ladderID)
			});


            // The achievement is granted for "Yes, rate it!" or any button text other than the two
            // decline labels. "Remind me later" earns nothing, but an unrecognised label does.
            if (buttonString == "Yes, rate it!" || (buttonString != "Don't ask again" && buttonString != "Remind me later"))
            {
                AchievementManager.Instance.CompleteAchievement("DF_Ach_62");
            }
		}
	}

    void OnSocialShare(bool success, global::Elvevik.Social.SocialMethod method, global::Elvevik.Social.ShareData shareData)
    {
        if (Debug.isDebugBuild)
        {
            Debug.Log("jordan popup share : OnSocialShare Popup");
        }
        if ((AnalyticsManager.Instance != null) && (shareData != null))
        {
            if (Debug.isDebugBuild)
            {
                Debug.Log("jordan popup share :");
            }
            // Only invites are logged. Ordinary shares and calls with null share data produce no
            // event.
            if (shareData.isInvite)
            {
                AnalyticsManager.Instance.LogEvent(new Social_Invite
                {
                    SocialMedium = method.ToString(),
                    Success = success,
                    ShareID = shareData.ID,
                    Cash = PersistentGameData.Instance.Cash,
                    Gold = PersistentGameData.Instance.Gold,
                    PlayerLevel = PersistentGameData.Instance.PlayerLevel,
                    Energy = SuppliesSystem.Instance.CurrentEnergy,
                    // Added Analytics properties for analyzing invites from app Data mining perspective
                    UIScreen = FrontendManager.Instance != null ? FrontendManager.Instance.CurrentScreen.name : "BattleScene",
                    SessionTime = SessionTimer.Instance.GetTotalSessionTime()

                });

            }
        }

      
        
    }

	void OnApplicationPause(bool pause)
	{
        if (AnalyticsManager.Instance != null)
		{
            // The screen label is "BattleScene" with no frontend manager, "Loading" when the
            // manager has no current screen, and otherwise that screen's name.
            string screen = "BattleScene";
            if (FrontendManager.Instance != null)
            {
                if (FrontendManager.Instance.CurrentScreen != null)
                {
                    screen = FrontendManager.Instance.CurrentScreen.name;
                }
                else
                {
                    screen = "Loading";
                }
            }
            // Pause events carry the session time, while resume events carry only the screen.
            if (pause)
            {
                AnalyticsManager.Instance.LogEvent(new APP_PauseEvent { 
                    UIScreen = screen,
                    SessionTime = SessionTimer.Instance.GetTotalSessionTime()
                    
                });
            }
            else
            {
                AnalyticsManager.Instance.LogEvent(new APP_ResumeEvent { 
                    UIScreen = screen
                });
            } 
		}
	}

    void OnApplicationQuit()
    {
        UnityEngine.Debug.Log("MainAppEventLogger->OnApplicationQuit");
        if ((AnalyticsManager.Instance != null))
        {
            // Quit records the total session time.
            AnalyticsManager.Instance.LogEvent(new APP_QuitEvent { 
                SessionTime = SessionTimer.Instance.GetTotalSessionTime() });
        }
    }
}
