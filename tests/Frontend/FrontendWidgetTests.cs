/*
 * Tests single frontend widgets against a freshly reset game state: hurrying a delivery, battle
 * rewards with a VIP bonus, spring-panel paging, a tier popup, a tutorial tip pointer, crash
 * logging and JSON encoding. Each test resets GameWorld or FrontendWorld and builds its widget
 * inside PlayerLoop.Build. It fills the widget's private serialized fields through GameWorld.Set,
 * then drives it by calling methods, sending NGUI messages or running frames with PlayerLoop.Run.
 * The class is in the xUnit "GameData" collection, so its tests do not run in parallel with other
 * tests in that collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[Collection("GameData")]
public class FrontendWidgetTests
{
    /// <summary>
    /// The UILabel goes on first, so a T such as UILabelLocalised finds the NGUI label it drives on
    /// the same object.
    /// </summary>
    static T Label<T>(string name) where T : Component
    {
        GameObject go = new GameObject(name);
        go.AddComponent<UILabel>();
        return go.AddComponent<T>();
    }

    static GameObject Root(string name)
    {
        return new GameObject(name);
    }

    [Fact]
    public void HurryingADeliveryPaysItsGoldAndHandsTheItemOver()
    {
        GameWorld.Reset(GameWorld.Item("tank_1", ShopItem.ShopItemType.Tank, 300, 0, 600));
        Shop shop = GameWorld.Persistent.Shop;
        // The player gets 300 cash before buying tank_1 with cash, and the purchase leaves the
        // tank waiting for delivery rather than owned.
        GameWorld.Data.AddCash(300, false);
        Assert.Equal(Shop.PurchaseState.WaitingForDelivery, shop.PurchaseItem("tank_1", Shop.PurchaseMethod.Cash, 0f));
        GameWorld.Data.AddGold(25, 0);
        // FreshSingletons nulls a scheduler destroyed by an earlier test, so one is built only
        // when no live instance remains.
        if (LocalNotificationScheduler.Instance == null)
        {
            PlayerLoop.Build(() => Root("Notifications").AddComponent<LocalNotificationScheduler>());
        }

        PurchaseBoxController box = null;
        UILabel cost = null;
        // Every root and label the box writes to is assigned before Setup runs, since Setup fills
        // them from the item's state.
        PlayerLoop.Build(() =>
        {
            box = Root("PurchaseBox").AddComponent<PurchaseBoxController>();
            cost = Label<UILabel>("DeliverCost");
            foreach (string root in new[] { "m_purchaseRoot", "m_cashRoot", "m_goldRoot", "m_deliverRoot" })
            {
                GameWorld.Set(box, root, Root(root));
            }
            foreach (string label in new[] { "m_cashLabel", "m_goldLabel", "m_deliverTimeLabel" })
            {
                GameWorld.Set(box, label, Label<UILabel>(label));
            }
            GameWorld.Set(box, "m_deliverCostLabel", cost);
        });
        box.Setup(shop.GetItem("tank_1"));
        // Ten minutes left at 2 gold a minute.
        Assert.Equal("20", cost.text);

        DeliverPopup popup = null;
        PlayerLoop.Build(() =>
        {
            popup = Root("DeliverPopup").AddComponent<DeliverPopup>();
            foreach (string label in new[] { "m_popupTitle", "m_popupBody", "m_acceptButton", "m_rejectButton" })
            {
                GameWorld.Set(popup, label, Label<UILabelLocalised>(label));
            }
        });
        string delivered = null;
        popup.Item = shop.GetItem("tank_1");
        popup.OnDeliverFinished = id => delivered = id;
        // The Yes handler is sent a null button. The id that OnDeliverFinished receives is how the
        // test sees the hurry completing.
        popup.SendMessage("OnYesClicked", (GameObject)null);

        Assert.Equal("tank_1", delivered);
        // The 25 gold added, less the 20 the hurry costs, leaves 5.
        Assert.Equal(5, GameWorld.Data.Gold);
        Assert.False(GameWorld.Data.IsWaitingForDelivery("tank_1"));
        Assert.Equal(1, GameWorld.Data.TotalHurriedDeliveries);
        Assert.True(shop.IsPurchased("tank_1"));
        Assert.Contains("tank_1", GameWorld.Data.OwnedTanks);
    }

    [Fact]
    public void AWonBattlePaysTheMissionAndAVipBonusALostOneNothing()
    {
        GameWorld.Reset();
        // An existing GameResults singleton is reused, and one is created only when none is alive.
        GameResults results = GameResults.Instance ?? Root("GameResults").AddComponent<GameResults>();
        VIPBonus bonus = ScriptableObject.CreateInstance<VIPBonus>();
        bonus.Bonuses = new List<float> { 0.5f };
        // This is one bonus of 0.5 with a single range whose rolls run from 0 to 0. For a VIP, the
        // 100 cash reward becomes 100 × 1.5 = 150, while gold stays at 5.
        bonus.Ranges = new List<VIPBonus.BonusRange> { new VIPBonus.BonusRange { m_minRoll = 0, m_maxRoll = 0, m_numIAP = -1 } };
        RewardsPanelScript panel = null;
        PlayerLoop.Build(() =>
        {
            panel = Root("Rewards").AddComponent<RewardsPanelScript>();
            GameWorld.Set(panel, "m_vipBonus", bonus);
            GameWorld.Set(panel, "m_vipRoot", Root("VIP"));
            foreach (string label in new[] { "m_cashLabel", "m_goldLabel", "m_vipBonusLabel" })
            {
                GameWorld.Set(panel, label, Label<UILabel>(label));
            }
        });
        results.CashReward = 100;
        results.GoldReward = 5;
        results.CurrentGameResult = GameResults.GameResult.Win;
        GameWorld.Data.BecomeVIP();

        panel.StartScreen();
        Assert.Equal(100, panel.TotalCashRewardWithoutVIP);
        Assert.Equal(150, panel.TotalCashReward);
        Assert.Equal(5, panel.TotalGoldReward);

        // StartScreen is run again on the same panel after a loss. The totals drop to 0, so they
        // are recomputed on each call rather than added up.
        results.CurrentGameResult = GameResults.GameResult.Loss;
        panel.StartScreen();
        Assert.Equal(0, panel.TotalCashReward);
        Assert.Equal(0, panel.TotalGoldReward);
    }

    [Fact]
    public void TheSpringPanelSettlesOnTheAskedPageAndLightsItsMarker()
    {
        UISpringPanel spring = null;
        // Three marker children are created but only two pages are set, so the third marker must
        // end up hidden.
        GameObject markers = Root("Markers");
        UISprite first = null, second = null;
        PlayerLoop.Build(() =>
        {
            GameObject panel = Root("Pages");
            panel.AddComponent<UIPanel>();
            panel.AddComponent<UIDraggablePanel>();
            spring = panel.AddComponent<UISpringPanel>();
            first = Root("1").AddComponent<UISprite>();
            second = Root("2").AddComponent<UISprite>();
            first.transform.parent = markers.transform;
            second.transform.parent = markers.transform;
            Root("3").transform.parent = markers.transform;
        });
        int changes = 0;
        spring.onPageChanged = () => changes++;
        // With 1000 units per page, settling on page 2 moves the panel to x = -1000.
        spring.SpringPositionSize = 1000f;
        spring.SetTotalPages(2, markers);
        Assert.False(markers.transform.GetChild(2).gameObject.activeSelf);

        spring.CurrentPage = 2;
        PlayerLoop.Run(120);
        Assert.Equal(-1000f, spring.transform.localPosition.x, 1);
        Assert.Equal(1, changes);
        // The marker of the current page is drawn brighter than the others.
        Assert.True(second.alpha > first.alpha);

        // A page past the last is the last.
        spring.JumpToPage(7);
        Assert.Equal(2, spring.CurrentPage);
    }

    [Fact]
    public void ATierPopupShownOverALowerSavedTierRaisesItWhenItStarts()
    {
        FrontendWorld.Build(new ShopItem[0]);
        Popup prefab = FrontendWorld.Popup<Popup>("TierUnlocked");
        // The prefab raises the saved tier to 2, while the saved tier starts at 1.
        GameWorld.Set(prefab.gameObject.AddComponent<PopupSetCurrentTier>(), "m_setTierTo", 2);
        GameWorld.Data.CurrentUnlockedTier = 1;

        Popup popup = PopupManager.Instance.CreatePopUpMessage("TierUnlocked");
        PlayerLoop.Run(2);
        // The results are read before Clear destroys the objects. The asserts run after Clear, so
        // a failing assert still leaves no frontend behind.
        bool shown = popup.gameObject.activeSelf;
        int tier = GameWorld.Data.CurrentUnlockedTier;
        // The frontend goes, as the widget tests after this one run without one.
        FrontendWorld.Clear();
        Assert.True(shown);
        Assert.Equal(2, tier);
        // Errors is static and survives Clear, so errors logged while the popup ran are still
        // checked here.
        FrontendWorld.NoErrors();
    }

    [Fact]
    public void ATutorialTipWithoutAPanelStillPointsItsPointerAtTheTarget()
    {
        List<string> exceptions = new List<string>();
        // Only exceptions are collected, and each is stored with its stack trace so a failure
        // message shows where it was thrown.
        Application.RegisterLogCallback((text, trace, type) => { if (type == LogType.Exception) exceptions.Add(text + "\n" + trace); });
        // The widget prefab: labels, pointer, pointer end and its collider, but no panel.
        GameObject prefab = (GameObject)Resources.Load("TutorialTipWidget", typeof(GameObject));
        TutorialTipWidget_NGUI widget = FrontendWorld.Wire(prefab.AddComponent<TutorialTipWidget_NGUI>(), 1);
        // Wire would have created a panel for this field, so it is set back to null to exercise
        // the no-panel path.
        GameWorld.Set(widget, "m_panel", null);
        Transform target = Root("Target").transform;
        target.position = new Vector3(300f, -200f, 0f);

        TutorialTip tip = null;
        PlayerLoop.Build(() =>
        {
            tip = Root("Tip").AddComponent<TutorialTip>();
            GameWorld.Set(tip, "m_textId", "tip_aim");
            GameWorld.Set(tip, "m_pointAt", target);
            GameWorld.Set(tip, "m_widgetPrefab", widget);
        });
        PlayerLoop.Run(2);

        Transform pointer = GameWorld.Get<Transform>(tip.Widget, "m_pointer");
        // Exceptions are checked before the pointer, and their joined text becomes the failure
        // message.
        Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
        // The pointer sits on the collider's edge nearest the target and faces it.
        Assert.Equal(new Vector3(0.5f, -0.5f, 0f), pointer.position);
        Assert.True(Vector3.Angle(pointer.forward, target.position - pointer.position) < 1f);
    }

    [Fact]
    public void CrashLoggerWritesEachLogLineToTheFileWithItsLevel()
    {
        // The logger writes to log.txt under persistentDataPath, and each line is prefixed with
        // its log level in brackets.
        PlayerLoop.Build(() => Root("CrashLogger").AddComponent<CrashLogger>());
        Debug.LogWarning("low on memory");
        Debug.LogError("lost the server");

        string log = File.ReadAllText(Path.Combine(Application.persistentDataPath, "log.txt"));
        Assert.Contains("[Warning] low on memory", log);
        Assert.Contains("[Error] lost the server", log);
    }

    [Fact]
    public void EventParametersAreWrittenAsEscapedJson()
    {
        // The expected output escapes the embedded quotes as \" and the newline as \n. The int and
        // the bool are written bare, the string array becomes a JSON list, and the keys keep the
        // order in which they were added.
        string json = SDDJSon.jsonEncode(new Dictionary<string, object> { { "name", "say \"hi\"\n" }, { "level", 3 }, { "vip", true }, { "tanks", new[] { "a", "b" } } });
        Assert.Equal("{\"name\":\"say \\\"hi\\\"\\n\",\"level\":3,\"vip\":true,\"tanks\":[\"a\",\"b\"]}", json);
    }
}
