using UnityEngine;

/// <summary>
/// A two button popup that subscribes to specific popup callbacks and determines if
/// a purchase of a specified item and currency type is valid. The result of a valid purchase
/// or not, or cancellation is passed back via a callback.
/// </summary>
public class PurchasePopup : TwoButtonPopup
{
    private string m_itemID = string.Empty;
    private float m_salePercentage = 0f;
    private Shop.PurchaseMethod m_purchaseMethod = Shop.PurchaseMethod.Cash;

    public System.Action<Shop.PurchaseState> OnPurchaseFinished;
    public System.Action<string> OnDeliverFinished;

    public Shop.PurchaseMethod PurchaseMethod
    {
        get { return m_purchaseMethod; }
        set { m_purchaseMethod = value; }
    }

    public string ItemID
    {
        get { return m_itemID; }
        set { m_itemID = value; } 
    }

    public float SalePercentage
    {
        get { return m_salePercentage; }
        set { m_salePercentage = value; } 
    }

    /// <summary>
    /// Runs once on the first frame, so the item ID and purchase method must already be set by
    /// then. Any method other than Cash is logged as Gold.
    /// </summary>
    void Start()
    {
        // LogEvent an event to gather analytical data on what the button is being 
        // Triggered from, and if there is an AnalyticsManager instance
        if (AnalyticsManager.Instance != null)
        {
            ShopItem item = PersistentGameObject.Instance.Shop.GetItem(m_itemID);
            AnalyticsManager.Instance.LogEvent(new MONE_ButtonTap_Price()
            {
                Currency = m_purchaseMethod == Shop.PurchaseMethod.Cash ? "Cash" : "Gold",
                Cost = m_purchaseMethod == Shop.PurchaseMethod.Cash ? item.CashAmount : item.GoldAmount,
                TriggeredFrom = FrontendManager.Instance != null ? FrontendManager.Instance.CurrentScreen.name : "BattleScene",
                PlayerLevel = PersistentGameData.Instance.PlayerLevel
            });
        }

    }

    protected override void HandleYesResponse()
    {
        // Stays None when the game data singletons are missing, so listeners can get None as well
        // as Successful or Failed.
        Shop.PurchaseState result = Shop.PurchaseState.None;

        // If there is a reference to the shop
        if (PersistentGameObject.Instance != null && PersistentGameData.Instance != null)
        {
            Shop shop = PersistentGameObject.Instance.Shop;

            // If the player cannot afford the item, no purchase is made and a not-enough-money
            // popup opens instead; the result passed on stays None.
            if (shop.CanPurchase(m_itemID, m_purchaseMethod, m_salePercentage) == false)
            {
                // Not enough money, prompt the user to go purchase some.
                if (PopupManager.Instance != null)
                {
                    NotEnoughMoneyPopup popup = (NotEnoughMoneyPopup)PopupManager.Instance.CreatePopUpMessage("NotEnoughMoneyPopup", true);
                    popup.PurchaseMethodUsed = m_purchaseMethod;

                    // Log when a notEnoughMoney popUp was shown
                    if(AnalyticsManager.Instance != null) 
                    {
                        if (popup.PurchaseMethodUsed == Shop.PurchaseMethod.Cash)
                        {
                            AnalyticsManager.Instance.LogEvent(new MONE_Notification_NotEnoughCash());
                        }
                        else if(popup.PurchaseMethodUsed == Shop.PurchaseMethod.Gold)
                        {
                            AnalyticsManager.Instance.LogEvent(new MONE_Notification_NotEnoughGold());
                        }
                    }
                }
            }
            else
            {
                // Purchase the item, update the shop and requirement states.
                result = shop.PurchaseItem(m_itemID, m_purchaseMethod, m_salePercentage);
                // Marked on every successful purchase path, whatever the item.
                PersistentGameData.Instance.HasExperiencedDeliveryTime = true;

                if (ToolBar.Instance != null)
                {
                    ToolBar.Instance.UpdateCashAndGoldLabels();
                }
            }
        }

        // Perform a callback
        if (OnPurchaseFinished != null)
        {
            // Listeners are told before the base class closes the popup and raises OnSuccess.
            OnPurchaseFinished(result);
        }

        base.HandleYesResponse();
    }

    protected override void HandleNoResponse()
    {
        if (OnPurchaseFinished != null)
        {
            // Declining reports Failed, not None, so listeners can tell a refusal from a purchase
            // that never ran.
            OnPurchaseFinished(Shop.PurchaseState.Failed);
        }

        base.HandleNoResponse();
    }
}
