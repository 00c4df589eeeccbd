using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's shop: the items on sale, buying them with cash or gold (less any sale), and their
/// deliveries, which arrive by themselves when their time is up.
/// </summary>
[Serializable]
public class Shop
{
    public enum PurchaseMethod
    {
        Cash,
        Gold,
        Redemption
    }

    public enum PurchaseState
    {
        None,
        Successful,
        WaitingForDelivery,
        Failed
    }

    /// <summary>
    /// Raised with the item id when a delivery arrives, on time or hurried.
    /// </summary>
    public static event Action<string> ItemHasBeenDelivered;

    [SerializeField] private List<ShopItem> m_items = new List<ShopItem>();

    private Dictionary<string, ShopItem> m_lookup;

    public List<ShopItem> Items { get { return m_items; } }

    /// <summary>
    /// Marks as purchased the items the profile has bought and those owned from the start.
    /// </summary>
    public void Init()
    {
        m_lookup = null;
        string[] purchased = PersistentGameData.Instance.PurchasedItems;
        foreach (ShopItem item in m_items)
        {
            item.IsPurchased = item.OwnedByDefault || Array.IndexOf(purchased, item.ItemID) >= 0;
        }
    }

    public void Reset()
    {
        foreach (ShopItem item in m_items)
        {
            item.IsPurchased = item.OwnedByDefault;
        }
    }

    public ShopItem GetItem(string itemID)
    {
        if (m_lookup == null || m_lookup.Count != m_items.Count)
        {
            m_lookup = new Dictionary<string, ShopItem>();
            foreach (ShopItem item in m_items)
            {
                m_lookup[item.ItemID] = item;
            }
        }
        ShopItem found;
        return itemID != null && m_lookup.TryGetValue(itemID, out found) ? found : null;
    }

    public IEnumerable<ShopItem> GetItemsOfType(ShopItem.ShopItemType type)
    {
        return m_items.FindAll(i => i.ItemType == type);
    }

    public ShopItem[] GetOwnedItemsOfType(ShopItem.ShopItemType type)
    {
        return m_items.FindAll(i => i.ItemType == type && i.IsPurchased).ToArray();
    }

    public ShopItem[] GetUnownedItemsOfType(ShopItem.ShopItemType type)
    {
        return m_items.FindAll(i => i.ItemType == type && !i.IsPurchased).ToArray();
    }

    public bool IsPurchasable(string itemID)
    {
        return GetItem(itemID) != null;
    }

    public bool IsPurchased(string itemID)
    {
        ShopItem item = GetItem(itemID);
        return item != null && item.IsPurchased;
    }

    public bool CanPurchase(string itemID, PurchaseMethod method)
    {
        return CanPurchase(GetItem(itemID), method, 0f);
    }

    public bool CanPurchase(string itemID, PurchaseMethod method, float salePercentage)
    {
        return CanPurchase(GetItem(itemID), method, salePercentage);
    }

    public bool CanPurchase(ShopItem item, PurchaseMethod method)
    {
        return CanPurchase(item, method, 0f);
    }

    /// <summary>
    /// An item can be bought once (tune-ups and supplies again and again), not while on its way, and
    /// only with enough of the currency.
    /// </summary>
    public bool CanPurchase(ShopItem item, PurchaseMethod method, float salePercentage)
    {
        if (item == null || (!item.IsConsumable && (item.IsPurchased || PersistentGameData.Instance.IsWaitingForDelivery(item.ItemID))))
        {
            return false;
        }
        int price = item.GetPrice(method, salePercentage);
        switch (method)
        {
            case PurchaseMethod.Cash: return PersistentGameData.Instance.Cash >= price;
            case PurchaseMethod.Gold: return PersistentGameData.Instance.Gold >= price;
            default: return true;
        }
    }

    public PurchaseState PurchaseItem(string itemID, PurchaseMethod method)
    {
        return PurchaseItem(itemID, method, 0f);
    }

    /// <summary>
    /// Pays for the item and either hands it over at once or puts it on its delivery time.
    /// Redemptions are free and arrive at once.
    /// </summary>
    public PurchaseState PurchaseItem(string itemID, PurchaseMethod method, float salePercentage)
    {
        ShopItem item = GetItem(itemID);
        if (!CanPurchase(item, method, salePercentage))
        {
            return PurchaseState.Failed;
        }

        PersistentGameData data = PersistentGameData.Instance;
        int price = item.GetPrice(method, salePercentage);
        if (method == PurchaseMethod.Cash)
        {
            data.SpendCash(price, true);
        }
        else if (method == PurchaseMethod.Gold)
        {
            data.SpendGold(price, item.CashAmount);
        }

        if (item.IsConsumable)
        {
            return PurchaseState.Successful;
        }

        switch (item.ItemType)
        {
            case ShopItem.ShopItemType.Tank: data.TotalTanksPurchased++; break;
            case ShopItem.ShopItemType.Camo: data.TotalCamosPurchased++; break;
            case ShopItem.ShopItemType.Swatch: data.TotalSwatchesPurchased++; break;
            case ShopItem.ShopItemType.Upgrade: data.TotalUpgradesPurchased++; break;
        }

        if (item.DeliveryTimeInSeconds > 0 && method != PurchaseMethod.Redemption)
        {
            data.AddWaitingForDeliveryItem(itemID, DateTime.UtcNow, item.DeliveryTimeInSeconds);
            return PurchaseState.WaitingForDelivery;
        }

        data.AddPurchasedItem(itemID);
        Receive(item);
        return PurchaseState.Successful;
    }

    /// <summary>
    /// Hands over every item whose delivery time is up and tells the listeners.
    /// </summary>
    public void UpdateDeliveries()
    {
        foreach (PlayerProfile.WaitingForDeliveryItem waiting in PersistentGameData.Instance.WaitingForDeliveryItems)
        {
            if (waiting.RemainingDeliveryTime <= 0)
            {
                PersistentGameData.Instance.DeliverPurchasedItem(waiting.ItemID);
            }
        }
    }

    /// <summary>
    /// Hands over an item that has arrived, on time or hurried, and tells the listeners.
    /// </summary>
    public void Deliver(ShopItem item)
    {
        Receive(item);
        if (ItemHasBeenDelivered != null)
        {
            ItemHasBeenDelivered(item.ItemID);
        }
    }

    private static void Receive(ShopItem item)
    {
        item.IsPurchased = true;
        if (item.ItemType == ShopItem.ShopItemType.Tank)
        {
            PersistentGameData.Instance.BuyTank(item.ItemID);
        }
    }
}
