/*
 * Asks the player to pay gold to finish an item's delivery now. Setting Item fills the title and
 * body with the item's name and current gold cost. On yes, the cost is read again and, if gold is
 * short, a not-enough-money popup opens; otherwise gold is spent, the item delivered, the count
 * and analytics updated and OnDeliverFinished told.
 */
using UnityEngine;

/// <summary>
/// Offers to bring an item on its way at once for gold (the cost of the delivery intervals left).
/// Paying delivers it and tells OnDeliverFinished.
/// </summary>
public class DeliverPopup : TwoButtonPopup
{
    private ShopItem m_item;

    public System.Action<string> OnDeliverFinished;

    public ShopItem Item
    {
        get { return m_item; }
        set
        {
            m_item = value;
            TitleID = "id_deliver_now_title";
            // Item must be set before the popup is answered, since the body and the yes handler
            // both read m_item.
            BodyID = string.Format(Localiser.Instance.GetString("id_deliver_now_body"), Localiser.Instance.GetString(m_item.NameID), Cost);
        }
    }

    private int Cost
    {
        // Read fresh on each use, so the price charged is the one at the moment of the tap, not
        // when the popup opened.
        get { return PersistentGameData.Instance.GetGoldCostForDelivery(m_item.ItemID); }
    }

    protected override void HandleYesResponse()
    {
        int cost = Cost;
        if (PersistentGameData.Instance.Gold < cost)
        {
            NotEnoughMoneyPopup popup = (NotEnoughMoneyPopup)PopupManager.Instance.CreatePopUpMessage("NotEnoughMoneyPopup", true);
            popup.PurchaseMethodUsed = Shop.PurchaseMethod.Gold;
        }
        else
        {
            PersistentGameData.Instance.SpendGold(cost, 0);
            PersistentGameData.Instance.DeliverPurchasedItem(m_item.ItemID);
            PersistentGameData.Instance.TotalHurriedDeliveries++;
            AnalyticsCarrier.HandleInstantDelivery(m_item, cost);
            if (ToolBar.Instance != null)
            {
                ToolBar.Instance.UpdateCashAndGoldLabels();
            }
            if (OnDeliverFinished != null)
            {
                OnDeliverFinished(m_item.ItemID);
            }
        }
        // Runs in both branches, so the popup is answered the same way whether or not the purchase
        // went through.
        base.HandleYesResponse();
    }
}
