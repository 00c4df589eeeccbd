/*
 * Tells the player they lack cash or gold for a purchase and offers a way to the store. Setting
 * PurchaseMethodUsed and opening the popup both refresh the message and icon, and the store button
 * opens the tab for the missing currency before closing.
 */
using UnityEngine;

public class NotEnoughMoneyPopup : Popup 
{
	[SerializeField] private UILabelLocalised m_notEnoughMoneyLbl;
	[SerializeField] private UISprite m_cashImage;
	[SerializeField] private UISprite m_goldImage;
	
	[SerializeField] private string m_notEnoughCashLocID = "id_shop_not_enough_cash";
	[SerializeField] private string m_notEnoughGoldLocID = "id_shop_not_enough_gold";

	private Shop.PurchaseMethod m_purchaseMethodUsed = Shop.PurchaseMethod.Cash;
	
	public Shop.PurchaseMethod PurchaseMethodUsed
	{
		get { return m_purchaseMethodUsed; }
		set { m_purchaseMethodUsed = value; RefreshPopup(); }
	}
	
	public override void Open()
	{
		RefreshPopup();
	}

	/// <summary>
	/// Without a FrontendManager, a PostGame found in the scene is asked to handle GoToShop; the
	/// popup closes in either case.
	/// </summary>
	private void OnGoToStoreClicked()
	{
		if (FrontendManager.Instance != null)
		{
			if (m_purchaseMethodUsed == Shop.PurchaseMethod.Gold)
			{
				FrontendManager.Instance.Goto("Store", new StoreNew.StoreSetupParams() { GotoTab = StoreNew.StoreTab.BuyGold });
			}
			else
			{
				FrontendManager.Instance.Goto("Store", new StoreNew.StoreSetupParams() { GotoTab = StoreNew.StoreTab.BuyCash });
			}
		}
		else
		{
			PostGame postGame = GameObject.FindObjectOfType(typeof(PostGame)) as PostGame;
			
			if (postGame != null)
			{
				postGame.SendMessage("GoToShop");
			}
		}
		
		Close();
	}
	
	/// <summary>
	/// Only Cash and Gold are handled; any other method leaves the label and icons unchanged.
	/// </summary>
	private void RefreshPopup()
	{
		switch (m_purchaseMethodUsed)
		{
			case Shop.PurchaseMethod.Cash:
				m_notEnoughMoneyLbl.TextID = m_notEnoughCashLocID;
				m_cashImage.enabled = true;
				m_goldImage.enabled = false;
				break;
			
			case Shop.PurchaseMethod.Gold:
				m_notEnoughMoneyLbl.TextID = m_notEnoughGoldLocID;
				m_cashImage.enabled = false;
				m_goldImage.enabled = true;
				break;
		}
	}

	private void OnCloseClicked()
	{
		Close();
	}
}
