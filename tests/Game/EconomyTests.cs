/*
 * Tests buying, delivery timers, saving and loading the profile, and cash-to-XP levelling against
 * the persistent objects that GameWorld.Reset builds. Each test starts with a Reset that lists the
 * shop items it needs, then adds cash and gold through PersistentGameData. BuyThroughPopup drives
 * a PurchasePopup by its Yes message and reports the state the popup raises. Tests that listen to
 * static events remove their handler in a finally block so later tests do not see them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The GameData collection turns off parallel runs, because every test here changes the same static
/// GameWorld fields and PlayerProfile.Instance.
/// </summary>
[Collection("GameData")]
public class EconomyTests
{
    /// <summary>
    /// The purchase popup as a screen opens it, answered with its Yes button.
    /// </summary>
    static Shop.PurchaseState BuyThroughPopup(string itemID, Shop.PurchaseMethod method, float sale)
    {
        PurchasePopup popup = new GameObject("PurchasePopup").AddComponent<PurchasePopup>();
        popup.ItemID = itemID;
        popup.PurchaseMethod = method;
        popup.SalePercentage = sale;
        // Failed stays only if OnPurchaseFinished is not raised while OnYesClicked runs; the
        // handler must fire during SendMessage, since the method returns right after.
        Shop.PurchaseState result = Shop.PurchaseState.Failed;
        popup.OnPurchaseFinished += state => result = state;
        popup.SendMessage("OnYesClicked", popup.gameObject);
        // The popup object is destroyed so it does not stay in the scene after this purchase.
        UnityEngine.Object.Destroy(popup.gameObject);
        return result;
    }

    [Fact]
    public void BuyingAnUpgradeACamoAndATankWithCashAndGold()
    {
        GameWorld.Reset(
            GameWorld.Item("upgrade_1", ShopItem.ShopItemType.Upgrade, 300, 20),
            GameWorld.Item("camo_1", ShopItem.ShopItemType.Camo, 200, 10),
            GameWorld.Item("tank_1", ShopItem.ShopItemType.Tank, 1000, 50));
        PersistentGameData data = GameWorld.Data;
        Shop shop = GameWorld.Persistent.Shop;
        // Trace: upgrade 300 cash leaves 800, camo 10 gold leaves 50 gold, tank at 0.25 off costs
        // 750 and leaves 50 cash.
        data.AddCash(1100, false);
        data.AddGold(60, 0);

        Assert.Equal(Shop.PurchaseState.Successful, BuyThroughPopup("upgrade_1", Shop.PurchaseMethod.Cash, 0f));
        Assert.Equal(Shop.PurchaseState.Successful, BuyThroughPopup("camo_1", Shop.PurchaseMethod.Gold, 0f));
        // A quarter off: 750 cash.
        Assert.Equal(Shop.PurchaseState.Successful, BuyThroughPopup("tank_1", Shop.PurchaseMethod.Cash, 0.25f));

        Assert.Equal(50, data.Cash);
        Assert.Equal(50, data.Gold);
        // 300 for the upgrade plus 750 for the discounted tank; gold spent is not counted.
        Assert.Equal(1050, data.CashSpent);
        Assert.True(shop.IsPurchased("upgrade_1") && shop.IsPurchased("camo_1") && shop.IsPurchased("tank_1"));
        Assert.Contains("tank_1", data.OwnedTanks);
        // Items are listed in the order they were bought.
        Assert.Equal(new[] { "upgrade_1", "camo_1", "tank_1" }, data.PurchasedItems);
        Assert.Equal(1, data.TotalCamosPurchased);
        Assert.Equal(1, data.TotalTanksPurchased);
    }

    [Fact]
    public void NotEnoughMoneyBuysNothing()
    {
        GameWorld.Reset(GameWorld.Item("tank_1", ShopItem.ShopItemType.Tank, 1000, 50));
        Shop shop = GameWorld.Persistent.Shop;
        GameWorld.Data.AddCash(999, false);

        // 999 cash is one short of 1000; a 10% sale lowers the price to 900, which fits.
        Assert.False(shop.CanPurchase("tank_1", Shop.PurchaseMethod.Cash, 0f));
        Assert.True(shop.CanPurchase("tank_1", Shop.PurchaseMethod.Cash, 0.1f));
        // The popup buys nothing and reports no purchase.
        Assert.Equal(Shop.PurchaseState.None, BuyThroughPopup("tank_1", Shop.PurchaseMethod.Gold, 0f));
        // A direct purchase reports Failed, unlike the popup, and the cash stays at 999.
        Assert.Equal(Shop.PurchaseState.Failed, shop.PurchaseItem("tank_1", Shop.PurchaseMethod.Cash, 0f));
        Assert.Equal(999, GameWorld.Data.Cash);
        Assert.False(shop.IsPurchased("tank_1"));
    }

    [Fact]
    public void OwnedItemsCannotBeBoughtAgainButSuppliesCan()
    {
        GameWorld.Reset(
            GameWorld.Item("camo_1", ShopItem.ShopItemType.Camo, 10, 1),
            GameWorld.Item("supplies", ShopItem.ShopItemType.Energy, 0, 5));
        Shop shop = GameWorld.Persistent.Shop;
        GameWorld.Data.AddCash(100, false);
        GameWorld.Data.AddGold(100, 0);

        shop.PurchaseItem("camo_1", Shop.PurchaseMethod.Cash);
        // A camo that is already owned cannot be bought a second time.
        Assert.Equal(Shop.PurchaseState.Failed, shop.PurchaseItem("camo_1", Shop.PurchaseMethod.Cash));
        Assert.Equal(Shop.PurchaseState.Successful, shop.PurchaseItem("supplies", Shop.PurchaseMethod.Gold));
        Assert.Equal(Shop.PurchaseState.Successful, shop.PurchaseItem("supplies", Shop.PurchaseMethod.Gold));
        // Each supplies purchase costs 5 gold, so two of them take 100 down to 90.
        Assert.Equal(90, GameWorld.Data.Gold);
        // Supplies can be bought again and again but are never added to the purchased list.
        Assert.Equal(new[] { "camo_1" }, GameWorld.Data.PurchasedItems);
    }

    [Fact]
    public void TimedDeliveryArrivesWhenItsTimeIsUpAndCostsGoldToHurry()
    {
        // The 600-second delivery, with GameWorld.Item's 60-second interval at 2 gold each, gives
        // the 20-gold cost checked below.
        GameWorld.Reset(GameWorld.Item("tank_1", ShopItem.ShopItemType.Tank, 100, 5, 600));
        PersistentGameData data = GameWorld.Data;
        Shop shop = GameWorld.Persistent.Shop;
        data.AddCash(100, false);
        List<string> delivered = new List<string>();
        Action<string> listener = delivered.Add;
        Shop.ItemHasBeenDelivered += listener;
        try
        {
            Assert.Equal(Shop.PurchaseState.WaitingForDelivery, shop.PurchaseItem("tank_1", Shop.PurchaseMethod.Cash));
            Assert.True(data.IsWaitingForDelivery("tank_1"));
            // An item still waiting for delivery cannot be bought again.
            Assert.False(shop.CanPurchase("tank_1", Shop.PurchaseMethod.Cash));
            // 10 started minutes at 2 gold each.
            Assert.Equal(20, data.GetGoldCostForDelivery("tank_1"));

            PlayerProfile.WaitingForDeliveryItem waiting = data.WaitingForDeliveryItems[0];
            // Moving the purchase time back 301 s leaves 299 s, which is 5 started minutes at 2
            // gold each, so 10 gold.
            waiting.PurchasedTime -= TimeSpan.FromSeconds(301);
            Assert.Equal(299, data.GetTimeLeftInSecondsForDelivery("tank_1"));
            Assert.Equal(10, data.GetGoldCostForDelivery("tank_1"));
            shop.UpdateDeliveries();
            Assert.Empty(delivered);

            // A further 300 s makes 601 s elapsed, past the 600-second delivery time.
            waiting.PurchasedTime -= TimeSpan.FromSeconds(300);
            shop.UpdateDeliveries();
            Assert.Equal(new[] { "tank_1" }, delivered);
            Assert.False(data.IsWaitingForDelivery("tank_1"));
            Assert.True(shop.IsPurchased("tank_1"));
            Assert.Contains("tank_1", data.OwnedTanks);
        }
        finally
        {
            // ItemHasBeenDelivered is static, so the handler must be removed even when an
            // assertion fails.
            Shop.ItemHasBeenDelivered -= listener;
        }
    }

    [Fact]
    public void ProfileIsSavedAndLoadedBack()
    {
        GameWorld.Reset(GameWorld.Item("tank_1", ShopItem.ShopItemType.Tank, 100, 5, 600));
        PersistentGameData data = GameWorld.Data;
        data.AddCash(500, false);
        data.AddGold(7, 0);
        GameWorld.Persistent.Shop.PurchaseItem("tank_1", Shop.PurchaseMethod.Cash);
        PlayerProfile.Instance.SetupUpgradesForTank("tank_1", 3);
        // Part 2 gets bought level 1; part 0 is never set, and the load checks that it reads back
        // as -1.
        data.SetBoughtUpgradeLevelForTank("tank_1", 2, 1);
        data.SetMissionComplete("campaign_0", 4);
        data.GetCamoCustomization("tank_1").SwatchIndex = 3;
        data.MusicEnabled = false;
        PlayerProfile.Instance.SaveProfile();

        // Reset copies a fresh profile onto the instance; a cash of 0 shows the saved values are
        // gone before loading.
        GameWorld.Reset();
        Assert.Equal(0, data.Cash);
        PlayerProfile.Instance.LoadProfile();

        Assert.True(PlayerProfile.SaveGameExists());
        Assert.Equal(400, data.Cash);
        Assert.Equal(7, data.Gold);
        Assert.False(data.MusicEnabled);
        Assert.Equal(1, data.GetBoughtUpgradeLevelForTank("tank_1", 2));
        Assert.Equal(-1, data.GetBoughtUpgradeLevelForTank("tank_1", 0));
        Assert.Equal(4, data.GetCurrentMissionForLadder("campaign_0"));
        Assert.Equal(3, data.GetCamoCustomization("tank_1").SwatchIndex);
        Assert.True(data.IsWaitingForDelivery("tank_1"));
        // The range allows a few seconds between the purchase and this check.
        Assert.InRange(data.GetTimeLeftInSecondsForDelivery("tank_1"), 590, 600);
    }

    [Fact]
    public void CashEarnedGivesXpAndLevels()
    {
        GameWorld.Reset();
        PersistentGameData data = GameWorld.Data;
        int reportedLevel = 0;
        Action<float, int> listener = (fraction, level) => reportedLevel = level;
        // The listener keeps only the last level reported.
        PersistentGameData.PlayerXpHasChanged += listener;
        try
        {
            // 100 cash per XP point by default: 26000 cash is 260 XP, past 100 and 250 but not 500.
            data.AddCash(26000, true);
        }
        finally
        {
            PersistentGameData.PlayerXpHasChanged -= listener;
        }
        Assert.Equal(260, data.PlayerXP);
        Assert.Equal(3, data.PlayerLevel);
        Assert.Equal(3, reportedLevel);
        Assert.Equal(500, data.NextXPLevel);
        // (260 - 250) / (500 - 250) = 0.04, compared to 3 decimal places.
        Assert.Equal(0.04f, data.GetPlayerXPNormalisedPercentage(), 3);

        // Level 3 is the top: XP past its last threshold (500) stops there and the bar stays full.
        data.AddCash(50000, true);
        Assert.Equal(500, data.PlayerXP);
        Assert.Equal(1f, data.GetPlayerXPNormalisedPercentage());
    }
}
