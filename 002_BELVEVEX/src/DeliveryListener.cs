using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hears the shop's deliveries for the whole game: tells listeners of delivered upgrades and
/// announces delivered tanks and upgrades with a popup, holding them back while popups may not
/// show (in battle, on the way into one).
/// </summary>
public class DeliveryListener : MonoBehaviour
{
    public event Action OnUpgradeItemDelivered;

    private bool m_canShowPopups;
    private List<string> m_pending = new List<string>();

    /// <summary>
    /// Turning it on shows the deliveries held back meanwhile.
    /// </summary>
    public bool CanShowPopups
    {
        get { return m_canShowPopups; }
        set
        {
            m_canShowPopups = value;
            if (value)
            {
                for (int i = 0; i < m_pending.Count; ++i)
                {
                    ShowPopup(m_pending[i]);
                }
                m_pending.Clear();
            }
        }
    }

    void OnEnable()
    {
        Shop.ItemHasBeenDelivered += OnItemDelivered;
    }

    void OnDisable()
    {
        Shop.ItemHasBeenDelivered -= OnItemDelivered;
    }

    private void OnItemDelivered(string itemID)
    {
        ShopItem item = PersistentGameObject.Instance.Shop.GetItem(itemID);
        if (item == null)
        {
            return;
        }
        if (item.ItemType == ShopItem.ShopItemType.Upgrade && OnUpgradeItemDelivered != null)
        {
            OnUpgradeItemDelivered();
        }
        if (item.ItemType == ShopItem.ShopItemType.Tank || item.ItemType == ShopItem.ShopItemType.Upgrade)
        {
            if (m_canShowPopups)
            {
                ShowPopup(itemID);
            }
            else
            {
                m_pending.Add(itemID);
            }
        }
    }

    private void ShowPopup(string itemID)
    {
        ShopItem item = PersistentGameObject.Instance.Shop.GetItem(itemID);
        ItemDeliveredPopup popup = PopupManager.Instance.CreatePopUpMessage("ItemDeliveredPopup") as ItemDeliveredPopup;
        if (popup == null)
        {
            return;
        }
        popup.ItemType = item.ItemType;
        popup.ShopID = itemID;
        PlayerTank tank = item.ItemType == ShopItem.ShopItemType.Tank ? TankManager.Instance.GetTankForID(itemID) : PersistentGameData.Instance.CurrentTank;
        popup.TankName = tank != null ? tank.MetaData.TankName : string.Empty;
        popup.PartName = item.NameID;
    }
}
