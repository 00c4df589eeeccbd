/*
 * Configures one store list entry by showing the widget root that matches its ProductView and
 * hiding the rest. The View setter does all the switching. For VIP it picks the beginner-deal root
 * instead of the regular VIP root while the free tank is redeemable, and binds the small free-tank
 * render. Update keeps that root's countdown fresh and re-applies View once the deal lapses.
 * ColorID tints the cash and gold banners from an inspector color table.
 */
using System;
using UnityEngine;

public class StoreProductButton : MonoBehaviour
{
    public StoreProduct Product { get; set; }

    public enum ProductView { Gold, Cash, VIP, TapjoyWebsite, TapjoyOffers, TapjoyVideo, AdColonyVedio, UnlimitedSupplies };
    /// <summary>
    /// Only written by the View setter, which also updates every root to match.
    /// </summary>
    private ProductView m_view;

    [SerializeField] public CurrencyProductView m_cashView;
    [SerializeField] public CurrencyProductView m_goldView;
    [SerializeField] private UnlimitedSuppliesView m_unlimitedSuppliesView;

    // Give an easier access to the roots
    [SerializeField] public GameObject m_cashRoot;
    [SerializeField] public GameObject m_goldRoot;
    [SerializeField] public GameObject m_vipRoot;    
    [SerializeField] public GameObject m_tapJoyRoot;
    [SerializeField] public GameObject m_offersRoot;
    [SerializeField] public GameObject m_videoRoot;
    [SerializeField] public GameObject m_adcolonyRoot;

    [SerializeField] private GameObject m_vipBeginnerRoot;
    [SerializeField] private GameObject m_unlimitedSuppliesRoot;

    // This is a custom color table for the prod colors
    [SerializeField] public Color[] m_offerColors;

    [SerializeField]  private UIButtonMessage m_buttonMsg;
    [SerializeField]  private UIDragPanelContents m_dragContents;
    [SerializeField] private UILabel m_dealTimerLabel;

    [SerializeField] private UITexture m_freeTankTexture;

    public CurrencyProductView CashView
    {
        get { return m_cashView; }
    }

    public CurrencyProductView GoldView
    {
        get { return m_goldView; }
    }

    public UnlimitedSuppliesView UnlimitedSupplies
    {
        get { return m_unlimitedSuppliesView; }
    }

    public GameObject CashRoot
    {
        get { return m_cashRoot; }
    }

    public GameObject GoldRoot
    {
        get { return m_goldRoot; }
    }

    public GameObject VIPRoot
    {
        get { return m_vipRoot; }
    }

    public GameObject TapJoyRoot
    {
        get { return m_tapJoyRoot; }
    }

    public GameObject OffersRoot
    {
        get { return m_offersRoot; }
    }

    public GameObject VideoRoot
    {
        get { return m_videoRoot; }
    }

    public GameObject VIPBeginnerRoot
    {
        get { return m_vipBeginnerRoot; }
    }

    public GameObject UnlimitedSuppliesRoot
    {
        get { return m_unlimitedSuppliesRoot; }
    }

    public UIButtonMessage ButtonMsg
    {
        get { return m_buttonMsg; }
    }

    public UIDragPanelContents DragContents
    {
        get { return m_dragContents; }
    }

    public GameObject AdColonyRoot
    {
        get
        {
            return m_adcolonyRoot;
        }
    }

    public ProductView View
    {
        get
        {
            return m_view;
        }

        set
        {
            m_view = value;
            bool freeTankAvailable = PersistentGameData.Instance.CanRedeemFreeTank();

            CashRoot.SetActive(m_view == ProductView.Cash);
            GoldRoot.SetActive(m_view == ProductView.Gold);
            // Exactly one of the two VIP roots is active for a VIP view, chosen by whether the
            // free tank can be redeemed.
            VIPRoot.SetActive(m_view == ProductView.VIP && freeTankAvailable == false);
            VIPBeginnerRoot.SetActive(m_view == ProductView.VIP && freeTankAvailable);
            TapJoyRoot.SetActive(m_view == ProductView.TapjoyWebsite);
            OffersRoot.SetActive(m_view == ProductView.TapjoyOffers);
            VideoRoot.SetActive(m_view == ProductView.TapjoyVideo);
            UnlimitedSuppliesRoot.SetActive(m_view == ProductView.UnlimitedSupplies);

            // The AdColony root may be left unassigned, so it is the only root checked for null.
            if (AdColonyRoot != null)
            {
                AdColonyRoot.SetActive(m_view == ProductView.AdColonyVedio);
            }

            // The render is bound only when the beginner root is shown; FreeTankDealView is
            // switched to its small texture first.
            if (m_view == ProductView.VIP && freeTankAvailable)
            {
                FreeTankDealView.Instance.UseSmallTexture();
                m_freeTankTexture.mainTexture = FreeTankDealView.Instance.FreeTankRender;
            }
        }
    }

    public int ColorID
    {
        set
        {
            // Gray is only the starting value; with an empty table nothing is recolored.
            var currentColor = Color.gray;

            // set the banner element to the colors in a color array
            if (m_offerColors.Length > 0)
            {
                // The index is clamped to the table, e.g. with 3 colors a value of 5 maps to index
                // 2 and -1 maps to index 0.
                currentColor = m_offerColors[Mathf.Clamp(value, 0, m_offerColors.Length - 1)];
                
                m_cashView.BannerSprite.color = currentColor;
                m_cashView.PromoSprite.color = currentColor;
                
                m_goldView.BannerSprite.color = currentColor;
                m_goldView.PromoSprite.color = currentColor;
            }
        }
    }

    private void Update()
    {
        if (m_view == ProductView.VIP)
        {
            bool freeTankAvailable = PersistentGameData.Instance.CanRedeemFreeTank();

            // Assigning View again re-runs the setter, which now hides the beginner root and shows
            // the regular VIP root.
            if (!freeTankAvailable && VIPBeginnerRoot.activeSelf)
            {
                View = ProductView.VIP;
            }
            else
            {
                // Otherwise the deal countdown label is refreshed every frame while the view is
                // VIP.
                m_dealTimerLabel.text = PersistentGameData.Instance.FreeTankDeal.GetTimeFormattedString();
            }
        }
    }

    private void OnDestroy()
    {
        // Detaches the shared free-tank render before this object is destroyed.
        m_freeTankTexture.mainTexture = null;
    }

    /// <summary>
    /// Serializable so the cash and gold widget groups can be assigned in the inspector; ColorID
    /// recolors BannerSprite and PromoSprite in both groups.
    /// </summary>
    [Serializable]
    public class CurrencyProductView
    {
        [SerializeField] public UILabel PackTitle;
        [SerializeField] public UILabel AmountGiven;
        [SerializeField] public UISprite PackSprite;
        [SerializeField] public UILabel Price;
        [SerializeField] public UISlicedSprite BannerSprite;

        [SerializeField] public GameObject OfferRoot;
        [SerializeField] public UILabel OfferAmount;

        [SerializeField] public GameObject PromoRoot;
        [SerializeField] public UILabel PromoLabel;
        [SerializeField] public UISlicedSprite PromoSprite;
    }

    /// <summary>
    /// Holds only the price label for the unlimited supplies product.
    /// </summary>
    [Serializable]
    public class UnlimitedSuppliesView
    {
        [SerializeField] public UILabel Price;
    }
}
