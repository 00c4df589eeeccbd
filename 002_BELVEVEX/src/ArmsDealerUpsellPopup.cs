/*
 * Offers the premium camouflage and paint swatch for a tank that has just been bought, next to a
 * preview of its default look. Callers must set BoughtTank and DealerView before Open. Open
 * resolves the premium camo, the swatch and their shop items, colours the swatch sprites and
 * renders both tank previews into shared render textures. Pressing the premium button opens a gold
 * purchase popup, and its result comes back through OnPurchaseFinished. On success that method
 * buys the swatch, writes the premium choice into the tank's customisation, saves, and hurries any
 * pending delivery. Every outcome is reported through Finished.
 */
using UnityEngine;


public class ArmsDealerUpsellPopup : Popup
{
	/// <summary>
	/// Sent through Finished: ChoseDefault from the default button, BoughtPremium after a
	/// successful purchase, and YetToDecide from the shop button or a purchase that ends in the
	/// enum's default state.
	/// </summary>
	public enum UpsellResult
	{
		ChoseDefault,
		BoughtPremium,
		YetToDecide
	}
	
	/// <summary>
	/// Receives the tank's shop ID when a successful premium purchase also completes a delivery
	/// that still had time left.
	/// </summary>
	public System.Action<string> DeliveryForced;
	public System.Action<ArmsDealerUpsellPopup.UpsellResult> Finished;
	
	[SerializeField] UISprite[] m_premiumColorSprites = null;
	
	// Camo Texts
	[SerializeField] UILabelLocalised m_premiumCamoBonusLabel = null;
	[SerializeField] UILabelLocalised m_premiumCamoCostLabel = null;
	
	// Camo renders
	[SerializeField] UITexture m_defaultCamoRenderSprite = null;
	[SerializeField] UITexture m_premiumCamoRenderSprite = null;
	
	// Currency labels
	[SerializeField] UILabel m_cashLabel = null;
	[SerializeField] UILabel m_goldLabel = null;
	
	/// <summary>
	/// Both textures are shared slots taken from PersistentGameObject.CamoRTs (indices 2 and 3),
	/// not textures created by this popup.
	/// </summary>
	RenderTexture m_defaultCamoRenderTex;
	RenderTexture m_premiumCamoRenderTex;
	
	ShopItem m_premiumCamoShopItem;
	ShopItem m_premiumSwatchShopItem;
	CamoItem m_premiumCamo;
	SwatchItem m_premiumSwatch;
	CamoDefinition m_camoDef;
	
	public ArmsDealerView DealerView { get; set; }
	public PlayerTank BoughtTank { get; set; }
	
	
	/// <summary>
	/// Raises the open event.
	/// </summary>
	public override void Open()
	{
		// The tank's PremiumCamo and PremiumSwatch indices select entries from its camo and swatch
		// lists, so BoughtTank must be set before Open runs.
		m_premiumCamo = BoughtTank.CamoList.Camos[BoughtTank.PremiumCamo];
		
		m_premiumSwatch = BoughtTank.CamoList.SwatchList[BoughtTank.PremiumSwatch];
		
		Shop shop = PersistentGameObject.Instance.Shop;
		
		m_premiumCamoShopItem = shop.GetItem(m_premiumCamo.ShopId);
		
		m_premiumSwatchShopItem = shop.GetItem(m_premiumSwatch.ShopId);
		
		m_premiumCamoBonusLabel.Text = m_premiumCamo.CamoBonus.ToString();
		
		// If the camo has no shop item, the cost label keeps its old text and the debug assert
		// fires; the premium button then asserts again and closes the popup.
		if(m_premiumCamoShopItem != null)
		{
			m_premiumCamoCostLabel.Text = m_premiumCamoShopItem.GoldAmount.ToString();
		}
		else
		{
			DebugUtils.Assert("This tanks premium camo does not have a connected shop item", false);
		}
		
		m_camoDef = PersistentGameData.Instance.GetCamoCustomization(BoughtTank.ID);
		
		Color[] colors = {	m_premiumSwatch.Color0,
							m_premiumSwatch.Color1,
							m_premiumSwatch.Color2};
		
		// The order indices map swatch colours to sprites: with indices {2, 0, 1}, sprite 0 shows
		// Color2, sprite 1 shows Color0 and sprite 2 shows Color1.
		int[] indices = m_camoDef.GetColorOrderIndices(BoughtTank.PremiumSwatchOrder);
						
		m_premiumColorSprites[0].color = colors[indices[0]];
		m_premiumColorSprites[1].color = colors[indices[1]];
		m_premiumColorSprites[2].color = colors[indices[2]];
		
		// Spinning is turned off while both previews are rendered from the reset camera, and
		// turned back on afterwards.
		DealerView.ResetCamoRenderCamera();
		DealerView.SpinCamoRenderCam = false;
		
		m_defaultCamoRenderTex = PersistentGameObject.Instance.CamoRTs[2];
		m_premiumCamoRenderTex = PersistentGameObject.Instance.CamoRTs[3];
		
		// The second argument is false for the default preview and true for the premium one. Only
		// the premium preview is rendered again in Update.
		DealerView.GetTankRender(m_defaultCamoRenderTex,false);
		m_defaultCamoRenderSprite.mainTexture = m_defaultCamoRenderTex; 
		
		DealerView.GetTankRender(m_premiumCamoRenderTex,true);
		m_premiumCamoRenderSprite.mainTexture = m_premiumCamoRenderTex;
		
		DealerView.SpinCamoRenderCam = true;
		
		m_cashLabel.text = PersistentGameData.Instance.Cash.ToString();
		m_goldLabel.text = PersistentGameData.Instance.Gold.ToString();
	}

	
	// MonoBehaviour OnDestroy	
	void OnDestroy()
	{
	}
	
	// --- Callbacks ---
	/// <summary>
	/// Raises the got default camo pressed event.
	/// </summary>
	/// <param name="button">Button.</param>
	void OnGetDefaultCamoPressed(GameObject button)
	{
		if(Finished != null)
		{
			Finished(ArmsDealerUpsellPopup.UpsellResult.ChoseDefault);
		}
		
		Close();
	}
	
	
	/// <summary>
	/// Raises the get premium camo pressed event.
	/// </summary>
	/// <param name="button">Button.</param>
	void OnGetPremiumCamoPressed(GameObject button)
	{
		// Both shop items are needed: the camo is bought through the popup, and the swatch is
		// bought later in OnPurchaseFinished.
		if(m_premiumCamoShopItem != null && m_premiumSwatchShopItem != null)
		{
			var shopItem = PersistentGameObject.Instance.Shop.GetItem(m_premiumCamoShopItem.ItemID);
									
			AnalyticsCarrier.PurchaseCamo.CamoName = Localiser.Instance.GetString(shopItem.NameID);
			
			PurchasePopup popup = (PurchasePopup)PopupManager.Instance.CreatePopUpMessage("PurchasePopup", true);
			
			popup.PurchaseMethod = Shop.PurchaseMethod.Gold;
			popup.ItemID = m_premiumCamoShopItem.ItemID;
			popup.TitleID = "id_personalise_purchase_camo_title";
			string textTemplate = Localiser.Instance.GetString("id_personalise_purchase_camo_body");
			// The localised body template gets the gold symbol as its first argument and the gold
			// cost as its second.
			popup.BodyID = string.Format(textTemplate, Localiser.Instance.GetString("id_gold_symbol"), m_premiumCamoShopItem.GoldAmount);
			// This popup stays open; the purchase result arrives through OnPurchaseFinished.
			popup.OnPurchaseFinished += OnPurchaseFinished;
		}
		else
		{
			DebugUtils.Assert("This tanks premium camo does not have a connected shop item", false);
			Close();
		}
	}
	
	// --- MonoBehaviour Postitionen ---
	/// <summary>
	/// MonoBehaviour Update.
	/// </summary>
	void Update()
	{
		// We need to update this so it keeps spinning and don't complain about this :P
		DealerView.GetTankRender(m_premiumCamoRenderTex, true);
		// The premium preview is re-rendered every frame so that it keeps spinning.
		m_premiumCamoRenderSprite.mainTexture = m_premiumCamoRenderTex;
		
		// The back key is handled only in the frontend, while this popup is the active popup and
		// menu state, and only when an exit press is pending. Clearing m_exitBackKey afterwards
		// makes sure one press is handled only once.
		if(BackKeyEnums.m_gameState == gameState.Frontend)
		{
			switch(BackKeyEnums.m_popUpState)
			{
			case popUpState.ArmsDealerUpsellPopup:
				if(BackKeyEnums.m_activeBackKey)
				{
					if (BackKeyEnums.m_exitBackKey && BackKeyEnums.m_menuState == menuState.ArmsDealerUpsellPopup)
					{
						Debug.Log("------------------PopupProgressorScript----------------------");
						OnTapThrough();
						BackKeyEnums.m_exitBackKey =false;	
					}
				}
				break;
			default:
				break;
			}
		}
	}
	
	/// <summary>
	/// Only a successful result applies the premium look and closes the popup. The enum's default
	/// value reports YetToDecide and leaves the popup open. Any other result does nothing.
	/// </summary>
	void OnPurchaseFinished(Shop.PurchaseState result)
	{
		if (result == Shop.PurchaseState.Successful)
		{
			Shop shop = PersistentGameObject.Instance.Shop;
			
			var shopItem = shop.GetItem(m_premiumSwatchShopItem.ItemID);
									
			AnalyticsCarrier.PurchasePaintJob.PaintJobName = Localiser.Instance.GetString(shopItem.NameID);

			// The swatch is bought separately through the Cash method, with 0.0f as the third
			// argument.
			shop.PurchaseItem(m_premiumSwatchShopItem.ItemID, Shop.PurchaseMethod.Cash, 0.0f);
			
			// set premium camo
			m_camoDef.CamoIndex = BoughtTank.PremiumCamo;
			m_camoDef.SwatchIndex = BoughtTank.PremiumSwatch;
			m_camoDef.ColorOrderIndex = BoughtTank.PremiumSwatchOrder;
	
			PlayerProfile.Instance.FlagForSave();

			// have speed delivered the tank
			var tankItem = shop.GetItem(BoughtTank.ShopId);
			
			// The delivery is hurried only while time is still left on it. It is then delivered,
			// counted as hurried, marked purchased and announced through DeliveryForced.
			if(PersistentGameData.Instance.GetTimeLeftInSecondsForDelivery(tankItem.ItemID) > 0)
			{
				PersistentGameData.Instance.DeliverPurchasedItem(BoughtTank.ShopId);
				
				PersistentGameData.Instance.TotalHurriedDeliveries++;
	
				tankItem.IsPurchased = true;

				if(DeliveryForced != null)
					DeliveryForced(BoughtTank.ShopId);				
			}
			    
			if(Finished != null)
			{
				Finished(ArmsDealerUpsellPopup.UpsellResult.BoughtPremium);
			}
	
	        Close();
		}
		else if (result == default(Shop.PurchaseState) && Finished != null)
		{
			Finished(ArmsDealerUpsellPopup.UpsellResult.YetToDecide);
		}
	}

	void OnShopClicked(GameObject button)
	{
		// Unlike the other callbacks, this one calls Finished without a null check and does not
		// close the popup before going to the store.
		Finished(ArmsDealerUpsellPopup.UpsellResult.YetToDecide);
		
		FrontendManager.Instance.Goto("Store");
	}
}
