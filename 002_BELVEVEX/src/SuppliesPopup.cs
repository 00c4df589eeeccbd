/*
 * Shows the supplies (energy) popup. Open sets the replenish text, labels, sprites and button
 * enable from the supplies system and the gold price of the replenish shop item. It uses the free
 * wording when AwardFreeSupplies holds, and it shows either the VIP or the non-VIP root. A
 * replenish click gives a free refill that uses up one free supply, or shows a not-enough-gold
 * popup, or buys the refill with gold, and it closes in every case. The other buttons go to the
 * store, open the VIP popup, start an invite or start the reward-video flow, and log the choice
 * through AnalyticsCarrier. Mission should be set before Open so the free-award check can see the
 * mission's requirement.
 */
using Elvevik.Social;
using UnityEngine;

public class SuppliesPopup : Popup
{
    /// <summary>
    /// Written through ReplenishButtonText, whose setter assigns TextID while its getter returns
    /// the displayed Text.
    /// </summary>
    [SerializeField]
    private UILabelLocalised m_replenishTextLabel;

    // The localized text of the replenish button.
    [SerializeField]
    private UILabelLocalised m_replenishButtonLabel;

    [SerializeField]
    private UIButtonMessage m_replenishBtnMessage;

    [SerializeField]
    private UIButtonMessage m_buyAnyBtnMessage;

    [SerializeField]
    private UIButtonMessage m_inviteBtnMessage;

    /// <summary>
    /// Set through ReplenishButtonEnabled; Open disables it when supplies are already full.
    /// </summary>
    [SerializeField]
    private UIButtonDisable m_replenishBtnEnabled;

    /// <summary>
    /// Open always enables exactly one of this sprite and m_replenishDisabledSprite, the disabled
    /// one when supplies are full.
    /// </summary>
    [SerializeField]
    private UISprite m_replenishEnabledSprite;

    [SerializeField]
    private UISprite m_replenishDisabledSprite;

    [SerializeField]
    private JourneyBreadcrumb m_goToShopCrumb;

    /// <summary>
    /// Exactly one of the VIP and non-VIP roots is active, chosen by PersistentGameData.IsVIP.
    /// </summary>
    [SerializeField]
    private GameObject m_nonVIPRoot;

    [SerializeField]
    private GameObject m_vipRoot;

    /// <summary>
    /// Format string ID that receives the replenish gold cost as its argument.
    /// </summary>
    [SerializeField]
    private string m_replenishButtonTextID = "id_shop_supplies_fully_replenish";

    [SerializeField]
    private string m_suppliesAlreadyFull = "id_shop_supplies_buy_full";

    [SerializeField]
    private string m_suppliesFree = "id_shop_supplies_free";

    [SerializeField]
    private string m_suppliesButtonBuy = "id_shop_buy";

    [SerializeField]
    private string m_suppliesButtonFree = "id_shop_free";

    // The reference to the mission tapped to get here
    private LadderMissionData m_missionData;

    /// <summary>
    /// Determines whether or not to award free supplies based on how many
    /// supplies the user has, and how many the selected mission requires.
    /// Also checks if there are any free supplies contained within the model.
    /// </summary>
    bool AwardFreeSupplies
    {
        get
        {
            bool result = false;

            // Needs a shortfall: for example, a mission needing 10 with 4 in stock qualifies, and
            // with no mission only zero energy qualifies.
            result = ((m_missionData != null && SuppliesSystem.Instance.HasEnoughEnergy(m_missionData.SuppliesRequired) == false) || SuppliesSystem.Instance.CurrentEnergy == 0);
            // Even with a shortfall, the award also needs FreeSupplies.Count above zero; energy 0
            // with a count of 0 gives false.
            if (result == true && SuppliesSystem.Instance.FreeSupplies.Count > 0)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Write-only; null leaves zero energy as the only shortfall AwardFreeSupplies accepts.
    /// </summary>
    public LadderMissionData Mission
    {
        set { m_missionData = value; }
    }

    public string ReplenishButtonText
    {
        get { return m_replenishTextLabel.Text; }
        set { m_replenishTextLabel.TextID = value; }
    }

    public bool ReplenishButtonEnabled
    {
        // Wraps the UIButtonDisable state so Open can set it from the full flag.
        get { return m_replenishBtnEnabled.Enabled; }
        set { m_replenishBtnEnabled.Enabled = value; }
    }

    public override void Open()
    {
        if (m_goToShopCrumb != null)
        {
            // Removes the go-to-shop breadcrumb each time the popup opens.
            m_goToShopCrumb.Remove(null);
        }

        // Defaults that apply when PersistentGameObject or SuppliesSystem is missing: not full and
        // a cost of 0.
        bool suppliesFull = false;
        int costInGold = 0;

        if (PersistentGameObject.Instance != null && SuppliesSystem.Instance != null)
        {
            // The price comes from the shop entry looked up by ReplenishItem.ID.
            ShopItem item = PersistentGameObject.Instance.Shop.GetItem(SuppliesSystem.Instance.ReplenishItem.ID);
            costInGold = item.GoldAmount;
            suppliesFull = SuppliesSystem.Instance.SuppliesFull;
        }

        // The free branch ignores the gold cost, and only the two text IDs differ from the paid
        // branch.
        if (AwardFreeSupplies == true)
        {
            ReplenishButtonText = m_suppliesFree;
            m_replenishButtonLabel.TextID = m_suppliesButtonFree;
            m_replenishEnabledSprite.enabled = !suppliesFull;
            m_replenishDisabledSprite.enabled = suppliesFull;
        }
        else
        {
            // When not full, the cost is put into the text; for example, a cost of 20 formats
            // m_replenishButtonTextID with 20.
            ReplenishButtonText = suppliesFull ? m_suppliesAlreadyFull :
                                                 Localiser.Instance.GetString(m_replenishButtonTextID, costInGold);
            m_replenishButtonLabel.TextID = m_suppliesButtonBuy;
            m_replenishEnabledSprite.enabled = !suppliesFull;
            m_replenishDisabledSprite.enabled = suppliesFull;
        }

        // The button is disabled when full in both branches, matching the sprites.
        ReplenishButtonEnabled = (suppliesFull == false);

        m_nonVIPRoot.SetActive(!PersistentGameData.Instance.IsVIP);
        m_vipRoot.SetActive(PersistentGameData.Instance.IsVIP);

        // Make sure the WatefallModel has registered its respective actions with the new popup
        WatefallRewardModel.Instance.RegisterActions();
    }

    private void OnReplenishClicked(GameObject button)
    {
        // When supplies are full or either system is missing, the click only closes the popup.
        if (PersistentGameObject.Instance != null && SuppliesSystem.Instance != null && SuppliesSystem.Instance.SuppliesFull == false)
        {
            Shop shop = PersistentGameObject.Instance.Shop;
            // Affordability is checked before branching, but it matters only when no free award
            // applies.
            bool canBuyFull = shop.CanPurchase(SuppliesSystem.Instance.ReplenishItem.ShopId, Shop.PurchaseMethod.Gold);

            // Order of checks: a free award wins, then a shortfall of gold, then a real purchase.
            if (AwardFreeSupplies == true)
            {
                // Provide the current mission requires more than the player has
                SuppliesSystem.Instance.ReplenishEnergy();
                if (ToolBar.Instance != null) ToolBar.Instance.UpdateCashAndGoldLabels();

                // Decrement the total
                SuppliesSystem.Instance.FreeSupplies.Count--;
            }
            else if (canBuyFull == false)
            {
                if (PopupManager.Instance != null)
                {
                    NotEnoughMoneyPopup popup = (NotEnoughMoneyPopup)PopupManager.Instance.CreatePopUpMessage("NotEnoughMoneyPopup");
                    popup.PurchaseMethodUsed = Shop.PurchaseMethod.Gold;

                    if (AnalyticsManager.Instance != null)
                    {
                        AnalyticsManager.Instance.LogEvent(new MONE_Notification_NotEnoughGold());
                    }
                }
            }
            else if (shop.PurchaseItem(SuppliesSystem.Instance.ReplenishItem.ShopId, Shop.PurchaseMethod.Gold) == Shop.PurchaseState.Successful)
            {
                // Refills only when the purchase returns Successful; any other result leaves
                // energy unchanged.
                SuppliesSystem.Instance.ReplenishEnergy();
                if (ToolBar.Instance != null) ToolBar.Instance.UpdateCashAndGoldLabels();
            }
        }

        // Closes this popup on every path, including after showing the not-enough-money popup.
        Close();
    }

    private void OnBuyAnyClicked(GameObject button)
    {
        // Goes to the store only if FrontendManager exists; analytics and closing happen either
        // way.
        if (FrontendManager.Instance != null)
        {
            FrontendManager.Instance.Goto("Store");
        }
        
        AnalyticsCarrier.HandlePopupResponse(GetType(), "id_supplies_popup", "Buy");
        Close();
    }

    private void OnInviteClicked(GameObject button)
    {
        // The result arrives later in InviteResult, and this popup stays open.
        SocialManager.Instance.Invite(Options.GetRandomInviteKey(), InviteResult);

        AnalyticsCarrier.HandlePopupResponse(GetType(), "id_supplies_popup", "Invite");
    }

    private void OnCloseClicked(GameObject button)
    {
        AnalyticsCarrier.HandlePopupResponse(GetType(), "id_supplies_popup", "Close");
        Close();
    }

    private void OnShowMeClicked(GameObject button)
    {
        PopupManager.Instance.CreatePopUpMessage("VIPPopup");
        AnalyticsCarrier.HandlePopupResponse(GetType(), "id_supplies_popup", "Show Me");
        Close();
    }

    private void OnGoToStoreClicked(GameObject button)
    {
        FrontendManager.Instance.Goto("Store");
        AnalyticsCarrier.HandlePopupResponse(GetType(), "id_supplies_popup", "Go To Store");
        Close();
    }

    private void OnWatchVideoClicked(GameObject button)
    {
        AnalyticsCarrier.HandlePopupResponse(GetType(), "id_supplies_popup", "Watch Video");
        // These flags mark the reward video as started from the supplies popup.
        AdcolonyManager.bfromsupplies = true;
        WatefallRewardModel.IsSuppliesVideo=true;
        Debug.Log("DEV : ----------CALL ADCOLONY---------------");
        // Ad counters are updated before the reward model is shown.
        WatefallRewardModel.Instance.ManageAdShowCounters();
        WatefallRewardModel.Instance.ShowWatefallRewardModel();
        Close();
    }

    /// <summary>
    /// A failed invite does nothing. On success, one invite is recorded for the share type first,
    /// and the energy reward is given only if CanInviteFriend is still true after that count.
    /// </summary>
    private void InviteResult(bool success, SocialMethod shareType)
    {
        if (success)
        {
            PersistentGameData.Instance.InvitedFriends(shareType, 1);
            if (PersistentGameData.Instance.CanInviteFriend(shareType))
            {
                SuppliesSystem.Instance.IncrementEnergy(PersistentGameData.Instance.EnergyRewardForInvitingAFriend);

                // The thank-you body is the localised text formatted with the reward amount; the
                // popup is filled only if the cast succeeds.
                SimplePopup popup = (SimplePopup)PopupManager.Instance.CreatePopUpMessage("Simple", true);

                if (popup != null)
                {
                    popup.Title = "id_invite_a_friend_title";
                    popup.BodyText = string.Format(Localiser.Instance.GetString("id_invite_a_friend_thank_you"), 
                        PersistentGameData.Instance.EnergyRewardForInvitingAFriend);
                }
            }
        }
    }

    /// <summary>
    /// Gives the energy ad reward, then unsubscribes itself from FuseAPI.AdWillClose so it runs
    /// once per subscription.
    /// </summary>
    private void OnSuppliesAdViewed()
    {
        PersistentGameObject.Instance.AdRewardData.Reward(AdvertRewardData.RewardType.Energy);
        FuseAPI.AdWillClose -= OnSuppliesAdViewed;
    }
}
