using System;
using UnityEngine;

/// <summary>
/// One thing the shop sells: its prices in cash and gold, and its delivery time. Gold can hurry a
/// delivery at GoldDeliveryCostPerInterval for every started DeliveryIntervalInSeconds still to wait.
/// </summary>
[Serializable]
public class ShopItem
{
    public enum ShopItemType
    {
        Tank,
        Upgrade,
        Camo,
        Swatch,
        TuneUp,
        Energy
    }

    [SerializeField] private string m_itemID = string.Empty;
    [SerializeField] private ShopItemType m_itemType = ShopItemType.Tank;
    [SerializeField] private string m_nameID = string.Empty;
    [SerializeField] private string m_descriptionID = string.Empty;
    [SerializeField] private string m_iconID = string.Empty;
    [SerializeField] private int m_cashAmount = 0;
    [SerializeField] private int m_goldAmount = 0;
    [SerializeField] private int m_deliveryTimeInSeconds = 0;
    [SerializeField] private int m_deliveryIntervalInSeconds = 60;
    [SerializeField] private int m_goldDeliveryCostPerInterval = 1;
    [SerializeField] private bool m_ownedByDefault = false;

    private bool m_isPurchased = false;

    public string ItemID { get { return m_itemID; } set { m_itemID = value; } }
    public ShopItemType ItemType { get { return m_itemType; } set { m_itemType = value; } }
    public string NameID { get { return m_nameID; } set { m_nameID = value; } }
    public string DescriptionID { get { return m_descriptionID; } set { m_descriptionID = value; } }
    public string IconID { get { return m_iconID; } set { m_iconID = value; } }
    public int CashAmount { get { return m_cashAmount; } set { m_cashAmount = value; } }
    public int GoldAmount { get { return m_goldAmount; } set { m_goldAmount = value; } }
    public int DeliveryTimeInSeconds { get { return m_deliveryTimeInSeconds; } set { m_deliveryTimeInSeconds = value; } }
    public int DeliveryIntervalInSeconds { get { return m_deliveryIntervalInSeconds; } set { m_deliveryIntervalInSeconds = value; } }
    public int GoldDeliveryCostPerInterval { get { return m_goldDeliveryCostPerInterval; } set { m_goldDeliveryCostPerInterval = value; } }
    public bool OwnedByDefault { get { return m_ownedByDefault; } set { m_ownedByDefault = value; } }
    public bool IsPurchased { get { return m_isPurchased; } set { m_isPurchased = value; } }

    /// <summary>
    /// Tune-ups and supplies are used up, so they can be bought again and again.
    /// </summary>
    public bool IsConsumable
    {
        get { return m_itemType == ShopItemType.TuneUp || m_itemType == ShopItemType.Energy; }
    }

    /// <summary>
    /// Price in the given currency after a sale (0.25 = a quarter off), rounded down.
    /// </summary>
    public int GetPrice(Shop.PurchaseMethod method, float salePercentage)
    {
        if (method == Shop.PurchaseMethod.Redemption)
        {
            return 0;
        }
        int amount = method == Shop.PurchaseMethod.Gold ? m_goldAmount : m_cashAmount;
        return Mathf.FloorToInt((float)amount * (1f - salePercentage));
    }
}
