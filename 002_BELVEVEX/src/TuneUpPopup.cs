/*
 * Runs the tune-up shop popup. Open refreshes each package's tune-up count and gold price, shows
 * the player's total in the inventory text and updates the buttons. While free tune-ups remain,
 * the free button takes the place of the first package button. The free button adds one tune-up
 * and uses up one free tune-up. A package click opens a gold PurchasePopup and stores the package
 * index. OnPurchaseSuccess then adds that package's tune-ups if the result is Successful and
 * closes this popup.
 */
using System;
using UnityEngine;

public class TuneUpPopup : Popup
{
    /// <summary>
    /// Serialized link between a package's text label, its gold price label and the shop item it
    /// sells.
    /// </summary>
    [Serializable]
    public class TuneUpPackage
    {
        [SerializeField]
        private TuneUpPopupLocalizeText m_text;

        [SerializeField]
        private UILabel m_goldLabel;

        [SerializeField]
        private TuneUpItem m_shopItem;

        /// <summary>
        /// The text shows m_shopItem.TuneUps; the gold label shows the shop entry's GoldAmount and
        /// keeps its old text if the shop has no such entry.
        /// </summary>
        public void RefreshText()
        {
            if (m_text != null)
            {
                m_text.TuneUps = m_shopItem.TuneUps;
                m_text.RefreshText();
            }

            if (m_goldLabel != null)
            {
                Shop shop = PersistentGameObject.Instance.Shop;
                ShopItem item = shop.GetItem(m_shopItem.ShopId);

                if (item != null)
                {
                    m_goldLabel.text = item.GoldAmount.ToString();
                }
            }
        }

        /// <summary>
        /// The parent of the text label; OnPackageClicked compares this with the clicked button, so
        /// the label must sit directly under the button object.
        /// </summary>
        public GameObject Parent
        {
            get
            {
                return m_text.transform.parent.gameObject;
            }
        }

        public TuneUpItem ShopItem
        {
            get
            {
                return m_shopItem;
            }
        }

        public UILabelLocalised TextLbl
        {
            get { return m_text; }
        }
    }

    [SerializeField]
    private TuneUpPackage[] m_tuneUpPackages;

    [SerializeField]
    private TuneUpPopupLocalizeText m_inventoryText;

    [SerializeField]
    private UIButtonMessage m_firstPackageButton;

    [SerializeField]
    private UIButtonMessage m_freeTuneUpsButton;

    [SerializeField]
    private UILabelLocalised m_freeTuneUpLbl;

    /// <summary>
    /// Reads 0 and ignores writes when PersistentGameData is missing.
    /// </summary>
    private int NumFreeTuneUps
    {
        get
        {
            return PersistentGameData.Instance != null ? PersistentGameData.Instance.FreeTuneUps.Count : 0;
        }

        set
        {
            if (PersistentGameData.Instance != null)
            {
                PersistentGameData.Instance.FreeTuneUps.Count = value;
            } 
        }
    }

    /// <summary>
    /// Index into m_tuneUpPackages, kept from OnPackageClicked until OnPurchaseSuccess runs.
    /// </summary>
    private int m_selectedPackageForPurchase = 0;

    [SerializeField]
    private string m_tuneUpConfirmTitleID = string.Empty;

    [SerializeField]
    private string m_tuneUpConfirmBodyID = string.Empty;

    [SerializeField]
    private string m_tuneUpAcceptID = string.Empty;

    [SerializeField]
    private string m_tuneUpRejectID = string.Empty;

    [SerializeField]
    private string m_freeTuneUpTextID = string.Empty;

    /// <summary>
    /// Open calls UpdateButtons as well, so the buttons are set whether Start or Open runs first.
    /// </summary>
    private void Start()
    {
        UpdateButtons();
    }

    public override void Open()
    {
        if (m_tuneUpPackages != null)
        {
            for (int i = 0; i < m_tuneUpPackages.Length; i++)
            {
                if (m_tuneUpPackages[i] != null)
                {
                    m_tuneUpPackages[i].RefreshText();
                }
            }
        }

        if (m_inventoryText != null)
        {
            // The inventory text shows the player's total tune-ups, not a package amount.
            m_inventoryText.TuneUps = PersistentGameData.Instance.TotalTuneUps();
            m_inventoryText.RefreshText(); 
        }

        UpdateButtons();
    }

    /// <summary>
    /// This method is called when the user selects the gold button
    /// to receive a free tune up. We increment the tune up total and close this popup.
    /// </summary>
    private void OnFreeTuneUpClicked(GameObject button)
    {
        PersistentGameData.Instance.AddTuneUps(1);

        // Flag the views as having changed so they update accordingly.
        CampaignMap.TuneUpTotalChanged = true;
        CampaignMap.TuneUpTotalChanged = true;


        // For example, 2 free tune-ups become 1, so UpdateButtons keeps the free button visible.
        NumFreeTuneUps--;
        UpdateButtons();

        Close();
    }

    private void OnPackageClicked(GameObject button)
    {
        if (m_tuneUpPackages != null)
        {
            for (int i = 0; i < m_tuneUpPackages.Length; i++)
            {
                // A package matches when its label's parent is the clicked button object.
                if (m_tuneUpPackages[i] != null && m_tuneUpPackages[i].Parent == button)
                {
                    AnalyticsCarrier.PurchaseTuneups.AmountOfTuneups = m_tuneUpPackages[i].ShopItem.TuneUps;

                    // Check that the user can afford the item.
                    Shop shop = PersistentGameObject.Instance.Shop;
                    ShopItem shopItem = shop.GetItem(m_tuneUpPackages[i].ShopItem.ShopId);

                    PurchasePopup popup = (PurchasePopup)PopupManager.Instance.CreatePopUpMessage("PurchasePopup", true);
                    popup.TitleID = m_tuneUpConfirmTitleID;
                    // The body format receives the gold symbol, the gold price and the tune-up
                    // count, in that order.
                    popup.BodyID = Localiser.Instance.GetString(m_tuneUpConfirmBodyID, Localiser.Instance.GetString("id_gold_symbol"), shopItem.GoldAmount, m_tuneUpPackages[i].ShopItem.TuneUps);
                    popup.AcceptButton = m_tuneUpAcceptID;
                    popup.RejectButton = m_tuneUpRejectID;
                    popup.PurchaseMethod = Shop.PurchaseMethod.Gold;
                    popup.ItemID = m_tuneUpPackages[i].ShopItem.ShopId;
                    // PurchasePopup reports the result of Yes here, or Failed on No, and then its
                    // OnSuccess or OnReject also closes this popup.
                    popup.OnPurchaseFinished += OnPurchaseSuccess;
                    popup.OnSuccess += Close;
                    popup.OnReject += Close;

                    // Remembered so OnPurchaseSuccess knows which package's tune-ups to add.
                    m_selectedPackageForPurchase = i;
                }
            }
        }
    }

    /// <summary>
    /// Receives None when the item could not be afforded, Failed on reject, or the shop's purchase
    /// result.
    /// </summary>
    private void OnPurchaseSuccess(Shop.PurchaseState state)
    {
        // If successfull, add tune ups
        if (state == Shop.PurchaseState.Successful)
        {
            // Adds the tune-ups of the package stored at click time.
            PersistentGameData.Instance.AddTuneUps(m_tuneUpPackages[m_selectedPackageForPurchase].ShopItem.TuneUps);

            // Flag the views as having changed so they update accordingly.
            CampaignMap.TuneUpTotalChanged = true;
            CampaignMap.TuneUpTotalChanged = true;

            if (ToolBar.Instance != null)
            {
                ToolBar.Instance.UpdateCashAndGoldLabels();
            }
        }

        // Regardless close the popup.
        Close();
    }

    private void OnCloseClicked(GameObject button)
    {
        Close();
    }

    private void UpdateButtons()
    {
        // While free tune-ups remain, the free button replaces the first package button.
        if (NumFreeTuneUps > 0)
        {
            m_freeTuneUpsButton.gameObject.SetActive(true);
            m_firstPackageButton.gameObject.SetActive(false);

            m_freeTuneUpLbl.TextID = m_freeTuneUpTextID;
        }
        else
        {
            m_freeTuneUpsButton.gameObject.SetActive(false);
            m_firstPackageButton.gameObject.SetActive(true);

            // Only the first package is refreshed here, and m_tuneUpPackages must hold at least
            // one entry.
            m_tuneUpPackages[0].RefreshText();
        }
    }
}
