using System;
using UnityEngine;

/// <summary>
/// Price box of a shop item: its cash and gold prices (after a sale), or, while it is on its way,
/// the time left and the gold to deliver it now. The buy buttons message the screen; the deliver
/// button opens the DeliverPopup here.
/// </summary>
public class PurchaseBoxController : MonoBehaviour
{
    public enum AllowedPurchaseMethod
    {
        Gold,
        Cash
    }

    [SerializeField] private GameObject m_purchaseRoot;
    [SerializeField] private GameObject m_cashRoot;
    [SerializeField] private GameObject m_goldRoot;
    [SerializeField] private UILabel m_cashLabel;
    [SerializeField] private UILabel m_goldLabel;
    [SerializeField] private GameObject m_deliverRoot;
    [SerializeField] private UILabel m_deliverTimeLabel;
    [SerializeField] private UILabel m_deliverCostLabel;
    [SerializeField] private UIButtonDisable[] m_buttons = new UIButtonDisable[0];

    public event Action<string> ShopItemDelivered;

    private ShopItem m_shopItem;
    private float m_salePercentage;
    private AllowedPurchaseMethod? m_purchaseMethod;

    public ShopItem CurrentShopItem { get { return m_shopItem; } }

    /// <summary>
    /// Only this currency is offered; unset, both prices the item has are.
    /// </summary>
    public AllowedPurchaseMethod PurchaseMethod
    {
        set { m_purchaseMethod = value; }
    }

    public bool Enabled
    {
        set
        {
            for (int i = 0; i < m_buttons.Length; ++i)
            {
                m_buttons[i].Enabled = value;
            }
        }
    }

    public void Setup(ShopItem item)
    {
        Setup(item, 0f);
    }

    public void Setup(ShopItem item, float salePercentage)
    {
        m_shopItem = item;
        m_salePercentage = salePercentage;
        Refresh();
    }

    void Update()
    {
        if (m_shopItem != null && m_deliverRoot.activeSelf)
        {
            Refresh();
        }
    }

    public void Refresh()
    {
        if (m_shopItem == null)
        {
            return;
        }
        bool waiting = PersistentGameData.Instance.IsWaitingForDelivery(m_shopItem.ItemID);
        m_purchaseRoot.SetActive(!waiting);
        m_deliverRoot.SetActive(waiting);
        if (waiting)
        {
            m_deliverTimeLabel.text = FormatTime(PersistentGameData.Instance.GetTimeLeftInSecondsForDelivery(m_shopItem.ItemID));
            m_deliverCostLabel.text = PersistentGameData.Instance.GetGoldCostForDelivery(m_shopItem.ItemID).ToString();
            return;
        }
        int cash = SalePrice(m_shopItem.CashAmount);
        int gold = SalePrice(m_shopItem.GoldAmount);
        m_cashLabel.text = cash.ToString();
        m_goldLabel.text = gold.ToString();
        m_cashRoot.SetActive(cash > 0 && m_purchaseMethod != AllowedPurchaseMethod.Gold);
        m_goldRoot.SetActive(gold > 0 && m_purchaseMethod != AllowedPurchaseMethod.Cash);
    }

    public void OnDeliverClicked(GameObject button)
    {
        DeliverPopup popup = (DeliverPopup)PopupManager.Instance.CreatePopUpMessage("DeliverPopup");
        popup.Item = m_shopItem;
        popup.OnDeliverFinished = OnDelivered;
    }

    private void OnDelivered(string itemID)
    {
        Refresh();
        if (ShopItemDelivered != null)
        {
            ShopItemDelivered(itemID);
        }
    }

    /// <summary>
    /// The sale is the fraction taken off: 0.25 of 100 leaves 75.
    /// </summary>
    private int SalePrice(int price)
    {
        return Mathf.RoundToInt(price * (1f - Mathf.Clamp01(m_salePercentage)));
    }

    private static string FormatTime(int seconds)
    {
        TimeSpan time = TimeSpan.FromSeconds(seconds);
        return string.Format("{0:D2}:{1:D2}:{2:D2}", (int)time.TotalHours, time.Minutes, time.Seconds);
    }
}
