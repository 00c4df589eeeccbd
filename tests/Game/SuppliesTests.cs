/*
 * One test covers the supply cycle: spending supplies, refilling through Update once enough time
 * has passed, and buying a full refill with gold from the shop.
 */
using System;
using UnityEngine;
using Xunit;

[Collection("GameData")]
public class SuppliesTests
{
    [Fact]
    public void SuppliesAreSpentRefillOverTimeAndCanBeBoughtWithGold()
    {
        // The shop holds one energy item, "supplies_refill", whose gold price is 15: 20 gold minus
        // 15 leaves 5.
        GameWorld.Reset(GameWorld.Item("supplies_refill", ShopItem.ShopItemType.Energy, 0, 15));
        // An existing SuppliesSystem instance is reused, and one is created only when there is
        // none.
        SuppliesSystem supplies = SuppliesSystem.Instance ?? new GameObject("SuppliesSystem").AddComponent<SuppliesSystem>();
        supplies.Init();
        supplies.ReplenishEnergy();
        int full = supplies.NumberOfSlots;

        supplies.DecrementEnergy(3);
        Assert.Equal(full - 3, supplies.CurrentEnergy);

        // Two refill periods and a bit have passed since the next refill was due: three supplies.
        supplies.NextReplenishTime = DateTime.Now - TimeSpan.FromTicks(supplies.ReplenishTime.Ticks * 2) - TimeSpan.FromSeconds(5);
        supplies.Update();
        Assert.Equal(full, supplies.CurrentEnergy);

        supplies.DecrementEnergy(full);
        GameWorld.Data.AddGold(20, 0);
        Shop shop = GameWorld.Persistent.Shop;
        Assert.Equal(Shop.PurchaseState.Successful, shop.PurchaseItem("supplies_refill", Shop.PurchaseMethod.Gold));
        supplies.ReplenishEnergy();
        Assert.Equal(full, supplies.CurrentEnergy);
        Assert.Equal(5, GameWorld.Data.Gold);
        // The 5 gold left is below the price of 15, so a second purchase is refused.
        Assert.False(shop.CanPurchase("supplies_refill", Shop.PurchaseMethod.Gold));
    }
}
