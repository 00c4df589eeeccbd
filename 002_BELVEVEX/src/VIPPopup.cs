/*
 * Popup that shows the player's VIP state and the free-tank beginner deal. Open picks the visible
 * sections from persistent game data and the supplies state. Update keeps the deal countdown
 * running and handles the back key. Each close handler logs an analytics response and calls
 * UseSmallTexture before closing.
 */
using UnityEngine;

public class VIPPopup : Popup
{
	[SerializeField] private UISprite m_tickOnSprite;
	[SerializeField] private UISprite m_tickOffSprite;
	[SerializeField] private GameObject m_beginnerDealRoot;
	[SerializeField] private GameObject m_medalsRoot;
	[SerializeField] private UILabel m_beginnerDealTimer;
	[SerializeField] private UITexture m_freeTankTexture;
	[SerializeField] private GameObject m_nonVIPRoot;
	[SerializeField] private GameObject m_vipRoot;
	[SerializeField] private GameObject m_vipBannerRoot;
	[SerializeField] private GameObject m_unlimitedSuppliesRoot;
	
	public override void Open ()
	{
		if (PersistentGameData.Instance != null)
		{
			bool isVIPStatus = PersistentGameData.Instance.IsVIP;
			m_tickOnSprite.enabled = isVIPStatus;
			m_tickOffSprite.enabled = !isVIPStatus;
			// The deal section and the medals section are set from the same CanRedeemFreeTank
			// check, so only one of them is shown.
			m_beginnerDealRoot.SetActive(PersistentGameData.Instance.CanRedeemFreeTank());
			m_medalsRoot.SetActive(!PersistentGameData.Instance.CanRedeemFreeTank());
			m_beginnerDealTimer.text = PersistentGameData.Instance.FreeTankDeal.GetTimeFormattedString();
		}

		// UseLargeTexture runs before FreeTankRender is read, and each close handler later calls
		// UseSmallTexture to pair with it.
		FreeTankDealView.Instance.UseLargeTexture();
		m_freeTankTexture.mainTexture = FreeTankDealView.Instance.FreeTankRender;

		// Unlike the block above, these lines use PersistentGameData.Instance without a null
		// check, so it must exist by this point.
		m_nonVIPRoot.SetActive(!PersistentGameData.Instance.IsVIP);
		m_vipRoot.SetActive(PersistentGameData.Instance.IsVIP);
		// The banner shows for non-VIP players or anyone with unlimited supplies. The
		// unlimited-supplies section shows only for a VIP without them. For example, a VIP with
		// unlimited supplies sees the banner but not that section.
		m_vipBannerRoot.SetActive(!PersistentGameData.Instance.IsVIP || SuppliesSystem.Instance.HasUnlimitedSupplies() == true);
		m_unlimitedSuppliesRoot.SetActive(PersistentGameData.Instance.IsVIP && !SuppliesSystem.Instance.HasUnlimitedSupplies());
	}

	private void Update()
	{
		m_beginnerDealTimer.text = PersistentGameData.Instance.FreeTankDeal.GetTimeFormattedString();
		
		// One-way swap: if the deal expires while the popup is open, medals replace it, and it is
		// never restored here.
		if (m_beginnerDealRoot.activeSelf && !PersistentGameData.Instance.CanRedeemFreeTank())
		{
			m_beginnerDealRoot.SetActive(false);
			m_medalsRoot.SetActive(true);
		}

		// When every back-key flag matches this popup, the popup closes as if Close were pressed.
		// Clearing m_exitBackKey then stops later frames from closing it again.
		if (BackKeyEnums.m_gameState == gameState.Frontend && BackKeyEnums.m_popUpState == popUpState.isInPopUpState && BackKeyEnums.m_activeBackKey == true && BackKeyEnums.m_exitBackKey == true && BackKeyEnums.m_menuState == menuState.VIPPopup)
		{			
			Debug.Log("------------------VIP POP SCREEN----------------------"); 				
			OnCloseClicked();
			BackKeyEnums.m_exitBackKey = false;
		}
	}

	private void OnDestroy()
	{
		// Drops this widget's reference to the FreeTankDealView render.
		m_freeTankTexture.mainTexture = null;
	}

	private void OnCloseClicked()
	{
		AnalyticsCarrier.HandlePopupResponse(GetType(), "id_vip_popup", "Close");
		FreeTankDealView.Instance.UseSmallTexture();
		Close();
	}

	private void OnReadyClicked()
	{
		if (FrontendManager.Instance != null)
		{
			// If there is no FrontendManager, navigation is skipped, but the response is still
			// logged and the popup closed.
			FrontendManager.Instance.Goto("Store");
		}

		AnalyticsCarrier.HandlePopupResponse(GetType(), "id_vip_popup", "Ready");
		FreeTankDealView.Instance.UseSmallTexture();
		Close();
	}
	
	private void OnGoToStoreClicked(GameObject button)
	{
		FrontendManager.Instance.Goto("Store");
		AnalyticsCarrier.HandlePopupResponse(GetType(), "id_vip_popup", "Go To Store");
		FreeTankDealView.Instance.UseSmallTexture();
		Close();
	}
}
