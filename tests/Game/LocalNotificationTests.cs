/*
 * These tests drive LocalNotificationScheduler by sending OnApplicationPause to all active
 * objects. Configs replaces the scheduler's notification configs and empties
 * LocalNotificationService.scheduled. The tests then read notifications from that dictionary by
 * config ID plus "/None". Pausing schedules, and resuming cancels. If a notification is set as
 * openedFrom before resuming, the frontend opens the screen named in its config.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[Collection("GameData")]
public class LocalNotificationTests : IDisposable
{
    // The game's tests that follow expect no frontend left behind.
    public void Dispose()
    {
        FrontendWorld.Clear();
    }

    // The scheduler's configs as the scene sets them: an ID, its body text and the screen it opens.
    static void Configs(params string[] idBodyScene)
    {
        List<LocalNotificationScheduler.LocalNotificationConfig> configs = new List<LocalNotificationScheduler.LocalNotificationConfig>();
        for (int i = 0; i < idBodyScene.Length; i += 3)
        {
            LocalNotificationScheduler.LocalNotificationConfig config = new LocalNotificationScheduler.LocalNotificationConfig();
            GameWorld.Set(config, "m_id", idBodyScene[i]);
            GameWorld.Set(config, "m_bodyStringID", idBodyScene[i + 1]);
            GameWorld.Set(config, "m_gotoSceneName", idBodyScene[i + 2]);
            configs.Add(FrontendWorld.Wire(config, 0));
        }
        GameWorld.Set(LocalNotificationScheduler.Instance, "m_notificationConfigs", configs);
        // Clearing the service's scheduled dictionary leaves only what the next pause adds.
        LocalNotificationService.scheduled.Clear();
    }

    // The app going to the background or coming back: Unity sends OnApplicationPause to every active object.
    static void Pause(bool pause)
    {
        foreach (GameObject go in UnityEngine.Object.FindObjectsOfType(typeof(GameObject)))
            go.SendMessage("OnApplicationPause", pause, SendMessageOptions.DontRequireReceiver);
    }

    [Fact]
    public void PausingWithSuppliesNotFullSchedulesTheRefillReminderAndResumingCancelsIt()
    {
        FrontendWorld.Build(new ShopItem[0]);
        Configs("ID_LOCAL_DAILY_ASSIGNMENTS", "", "", "ID_LOCAL_SUPPLIES_REPLENISHED", "ID_LOCAL_SUPPLIES_REPLENISHED_BODY", "");
        // Two supplies are spent so the supplies are not full, which is when the refill reminder
        // is scheduled.
        SuppliesSystem.Instance.DecrementEnergy(2);
        // Refilling takes two replenish periods, one for each missing supply.
        TimeSpan refill = TimeSpan.FromTicks(SuppliesSystem.Instance.ReplenishTime.Ticks * 2);
        DateTime before = DateTime.Now;

        Pause(true);
        LocalNotificationService.Notification reminder = LocalNotificationService.scheduled["ID_LOCAL_SUPPLIES_REPLENISHED/None"];
        // The fire date is checked against a range, since scheduling happens between taking the
        // "before" time and now.
        Assert.InRange(reminder.fireDate, before + refill, DateTime.Now + refill);
        Assert.Equal("Your supplies are full. Back to battle!", reminder.alertBody);

        Pause(false);
        Assert.False(LocalNotificationService.scheduled.ContainsKey("ID_LOCAL_SUPPLIES_REPLENISHED/None"));
        FrontendWorld.NoErrors();
    }

    [Fact]
    public void OpeningTheAppFromANotificationOpensTheFrontendOnItsScreen()
    {
        // The frontend is built with MainMenuUI, Garage and MyTanksNew, so the notification has a
        // screen to open and Garage lies behind it.
        FrontendWorld.Build(new ShopItem[0], typeof(MainMenuUI), typeof(Garage), typeof(MyTanksNew));
        MyTanksNew myTanks = FrontendWorld.Screen<MyTanksNew>();
        // These lines add NGUI components to the MyTanks screen's grid, button prefab and class
        // icon so the screen can be shown.
        GameWorld.Get<UIGrid>(myTanks, "m_buttonGrid").gameObject.AddComponent<UICenterOnChild>();
        GameWorld.Get<MyTanksButton>(myTanks, "m_buttonPrefab").gameObject.AddComponent<UIButtonMessage>();
        GameWorld.Get<AnimatedInfo>(myTanks, "m_classIcon").gameObject.AddComponent<UISprite>();
        // Only the daily config exists here, and it opens the "MyTanks" screen.
        Configs("ID_LOCAL_DAILY_ASSIGNMENTS", "", "MyTanks");
        Pause(true);

        // The scheduled notification is marked as the one the app was opened from before resuming,
        // and resuming reads it.
        LocalNotificationService.openedFrom = LocalNotificationService.scheduled["ID_LOCAL_DAILY_ASSIGNMENTS/None"];
        Pause(false);
        PlayerLoop.Run(10);
        Assert.Equal("MyTanks", FrontendWorld.Frontend.CurrentScreen.name);
        // Going back leads to Garage, so the notification's screen was opened from Garage.
        FrontendWorld.Frontend.GoBack();
        PlayerLoop.Run(10);
        Assert.Equal("Garage", FrontendWorld.Frontend.CurrentScreen.name);
        FrontendWorld.NoErrors();
    }
}
