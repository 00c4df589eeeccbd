/*
 * Schedules and cancels the device's local notifications from configs matched by ID. On start and
 * resume, it reads the notification the app was launched from and cancels the supplies reminder.
 * When paused, it schedules daily-assignment, supplies-refilled and re-engagement notifications.
 * The scene stored in a launch notification is handed to FrontendManager from Update once that
 * manager exists. Each notification is keyed as "ID/subId", with "None" as the default sub ID.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;

public class LocalNotificationScheduler : MonoBehaviour
{ 	
#region Types

[System.Serializable]
public class LocalNotificationConfig
{
	public string ActionButtonStringID
	{
		get
		{
			return m_actionButtonStringID;
		}
	}
	
	
	public string BodyStringID
	{
		get
		{
			return m_bodyStringID;
		}
	}
	
	public string ID
	{
		get
		{
			return m_id;
		}
	}
	
	public bool Repeat
	{
		get
		{
			return m_repeat;
		}
	}
	
	public int RepeatIntervalHours
	{
		get
		{
			return m_repeatIntervalHours;
		}
	}

	public string GotoSceneName
	{
		get
		{
			return m_gotoSceneName;
		}
	}
		
	[SerializeField] string m_id = null;
	[SerializeField] string m_bodyStringID = null;
	[SerializeField] string m_actionButtonStringID = null;
	[SerializeField] bool m_repeat = false;
	[SerializeField] int m_repeatIntervalHours = 24;
	[SerializeField] string m_gotoSceneName = null;
	
}
#endregion // Types

#region MonoBehaviour
// MonoBehaviour Awake
void Awake()
{
	// Only the first instance sets itself as the singleton and processes notifications. Later
	// instances do nothing in Awake.
	if (m_instance == null)
	{
		m_instance = this;
		
		OnStartAndUnpause();
		
		if (SecurePrefs.GetInt("Old_Notification_Cleared", 0) == 0)
		{
			SecurePrefs.SetInt("Old_Notification_Cleared", 1);
		}
	}
}

// MonoBehaviour Update
void Update()
{
	// The scene change waits until FrontendManager exists. The pending state is then cleared even
	// if no scene was stored.
	if (FrontendManager.Instance != null && m_doSceneChange)
	{
		if (m_sceneHistory != null && !string.IsNullOrEmpty(m_gotoScene))
		{
			FrontendManager.Instance.OverrideSceneHistory = m_sceneHistory;
			FrontendManager.Instance.OverrideScene = m_gotoScene;
			FrontendManager.Instance.OverrideDefaultScreen = true;
		}
		
		m_doSceneChange = false;
		m_sceneHistory = null;
		m_gotoScene = string.Empty;
	}
}
#endregion // MonoBehaviour

#region Properties	
static LocalNotificationScheduler m_instance = null;
	
static DateTime Today
{
	get
	{
		return DateTime.Today;
	}
}

static DateTime Tomorrow
{
	get
	{
		return Today.AddDays(1);
	}
}

/// <summary>
/// 11:00 local time on the next calendar day.
/// </summary>
static DateTime Tomorrow11Am
{
	get
	{
		return new DateTime(Tomorrow.Year, Tomorrow.Month, Tomorrow.Day, 11, 0, 0, DateTimeKind.Local);
	}
}

static DateTime DayAfterTomorrow11Am
{
	get
	{
		return Tomorrow11Am.AddDays(1);
	}
}

static DateTime Yesterday
{
	get
	{
		return Today.AddDays(-1);
	}
}

public static LocalNotificationScheduler Instance
{
	get
	{
		return m_instance;
	}
}
#endregion // Properties

#region Methods
void OnStartAndUnpause()
{
	ProcessNotifications();
	
	// Cancelled on every start and resume; a new one is scheduled each time the app is paused with
	// supplies not full.
	CancelNotification("ID_LOCAL_SUPPLIES_REPLENISHED");
}

void OnApplicationPause(bool pause)
{
	
	if (pause == false)
	{
		OnStartAndUnpause();
	}
	else
	{
		// If no daily assignment was completed today, the plain reminder goes out tomorrow at
		// 11:00. Otherwise a reward-based reminder is sent tomorrow and the plain one the day
		// after.
		if (PlayerProfile.Instance.LastDailyCompleteDate() < Today)
		{
			ScheduleLocalNotification("ID_LOCAL_DAILY_ASSIGNMENTS", Tomorrow11Am);
		}
		else
		{
			if (PersistentGameObject.Instance != null && PersistentGameData.Instance != null)
			{
				LadderData ladder = PersistentGameObject.Instance.LadderManager.Ladders.Where(x => x.Tier == PersistentGameData.Instance.CurrentUnlockedTier && x.LadderType == LadderData.LadderMissionType.DailyAssignment).FirstOrDefault();
				
				if (ladder != null)
				{
					// The first mission's cash reward is adjusted for tomorrow and then multiplied
					// by the assignments per day. For example, an adjusted 100 with 3 per day
					// gives 300.
					int cashReward = ladder.Missions[0].CashReward;
					
					cashReward = PersistentGameData.Instance.ModifyDailyRewardTomorrow(cashReward);
					
					cashReward *= PlayerProfile.Instance.DailyAssignmentsPerDay;
					
					// The count plus 2, capped at 3: a count of 0 gives 2, and a count of 5 gives
					// 3.
					int streakCount = Mathf.Min(PersistentGameData.Instance.ConsecutiveDailyCount() + 2, 3);
					
					ScheduleLocalNotification("ID_LOCAL_DAILY_ASSIGNMENTS_2", Tomorrow11Am, streakCount > 4 ? "4+" : streakCount.ToString(), cashReward.ToString());
				}
			}
			
			ScheduleLocalNotification("ID_LOCAL_DAILY_ASSIGNMENTS", DayAfterTomorrow11Am);
		}
		
		if (SuppliesSystem.Instance != null && !SuppliesSystem.Instance.SuppliesFull)
		{
			int numberToFill = (SuppliesSystem.Instance.NumberOfSlots - SuppliesSystem.Instance.CurrentEnergy);
			
			DateTime scheduleTime = DateTime.Now;
			
			// One ReplenishTime is added per empty slot. With 5 slots, 2 energy and 30 minutes
			// each, the notification fires 90 minutes from now.
			for (int time = 0; time < numberToFill; ++time)
			{
				scheduleTime += SuppliesSystem.Instance.ReplenishTime;	
			}
			
			ScheduleLocalNotification("ID_LOCAL_SUPPLIES_REPLENISHED", scheduleTime);
		}
		
		if (LadderManager.Instance != null)
		{
			LadderData ladder = PersistentGameObject.Instance.LadderManager.Ladders.Where(x => x.Tier == PersistentGameData.Instance.CurrentUnlockedTier && x.LadderType == LadderData.LadderMissionType.Campaign).FirstOrDefault();
						
			if (ladder != null)
			{
				int currentMissionIndex = PersistentGameData.Instance.GetCurrentMissionForLadder(ladder.LadderID);
				
				// The tier is clamped into the range of TargetDisplays: tier 7 with 4 displays
				// uses index 3.
				int tier = Mathf.Clamp(ladder.Tier, 0, m_bossNames.TargetDisplays.Length - 1);
				string targetName = m_bossNames.TargetDisplays[tier].GetTargetName(currentMissionIndex);
				string localizedString = Localiser.Instance.GetString(targetName);
				
				// Four re-engagement reminders are sent at tomorrow 11:00 plus each configured day
				// offset, so reengagementTimesDays needs at least four entries.
				ScheduleLocalNotification("ID_LOCAL_REENGAGE", Tomorrow11Am.AddDays(reengagementTimesDays[0]), localizedString);
				ScheduleLocalNotification("ID_LOCAL_REENGAGE_2", Tomorrow11Am.AddDays(reengagementTimesDays[1]), localizedString);
				ScheduleLocalNotification("ID_LOCAL_REENGAGE_3", Tomorrow11Am.AddDays(reengagementTimesDays[2]), localizedString);
				ScheduleLocalNotification("ID_LOCAL_REENGAGE_4", Tomorrow11Am.AddDays(reengagementTimesDays[3]), localizedString);
			}
		}
	}
}
	
public void ScheduleLocalNotification(string notificationID, DateTime when, params string[] args)
{
	ScheduleLocalNotification(notificationID, c_defaultSubID, when, args);
}

public void ScheduleLocalNotification(string notificationID, string subId, DateTime when, params string[] args)
{
	// A config with this ID must exist; FirstOrDefault gives null otherwise, and the property
	// reads below would throw.
	LocalNotificationConfig config = m_notificationConfigs.Where(x => x.ID == notificationID).FirstOrDefault();
	
	LocalNotificationService.Notification notification = new LocalNotificationService.Notification();
	notification.fireDate = when;
	notification.alertBody = Localiser.Instance.GetString(config.BodyStringID, args);
	notification.alertAction = Localiser.Instance.GetString(config.ActionButtonStringID);
	notification.repeatIntervalHours = config.Repeat ? config.RepeatIntervalHours : 0;
	// ProcessNotifications reads this scene name back when the app is opened from the
	// notification.
	notification.userInfo[c_userInfoSceneChange] = config.GotoSceneName;
	notification.userInfo[c_subID] = subId;
	
	// The same "ID/subId" key is built by CancelNotification, so cancelling must use the same sub
	// ID.
	LocalNotificationService.scheduleNotification(notificationID + "/" + subId, notification);
}

public void CancelNotification(string notificationID)
{
	CancelNotification(notificationID, c_defaultSubID);
}

public void CancelNotification(string notificationID, string subId)
{
	LocalNotificationService.cancelNotification(notificationID + "/" + subId);
}

void ProcessNotifications()
{
	// Returns the notification the app was opened from, or null if it was opened normally.
	LocalNotificationService.Notification notification = LocalNotificationService.launchNotification();
	
	if (notification != null)
	{
		// The frontend opens on the notification's screen with MainMenu and Garage behind it.
		m_doSceneChange = true;
		m_gotoScene = notification.userInfo[c_userInfoSceneChange];
		m_sceneHistory = new string[] { "MainMenu", "Garage" };
	}
}

#endregion // Methods


#region Fields 
/// <summary>
/// Day offsets after tomorrow 11:00 for the four re-engagement notifications, in order.
/// </summary>
[SerializeField] int[] reengagementTimesDays = new int[4];
[SerializeField] List<LocalNotificationConfig> m_notificationConfigs = new List<LocalNotificationConfig>();
[SerializeField] BossNames m_bossNames;

bool m_doSceneChange = false;
string m_gotoScene = string.Empty;
string[] m_sceneHistory = null;

const string c_userInfoSceneChange = "Scene Change";
const string c_subID = "SubID";
const string c_defaultSubID = "None";
	
#endregion // Fields
}
