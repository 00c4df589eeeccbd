using System;
using UnityEngine;

//! Class containing configuration for a free tank deal
public class FreeTankDealData : ScriptableObject
{
	//! How long the user has to accept the deal
	public int TimeForDealHours { get{ return m_timeForDealHours; } }
	//! Shop id of tank that is free
	public string FreeTankShopID { get{ return m_freeTankShopID; } }
	//! If the Premium Camo & Swatch should also be gifted
	public bool ReceivePremiumCamoSwatch { get{ return m_receivePremiumCamoSwatch; } }
	
	[SerializeField] private int m_timeForDealHours = 24;
	[SerializeField] private string m_freeTankShopID = string.Empty;
	[SerializeField] private bool m_receivePremiumCamoSwatch = true;
	
	
	//! Gives the free tank to the player and deducts any cost
	public void RedeemFreeTank(DateTime dealStartTime)
	{
		// Does nothing once the window has closed or the tank is already purchased.
		if (CanRedeemFreeTank(dealStartTime))
		{
			Shop shop = PersistentGameObject.Instance.Shop;
			
			// FreeTankShopID & PremiumCamo & PremiumSwatch are recorded as purchased through
			// shop but cost is 0
			shop.PurchaseItem(m_freeTankShopID, Shop.PurchaseMethod.Redemption);
			if (m_receivePremiumCamoSwatch)
			{
				PlayerTank tank = TankManager.Instance.GetTankForID( m_freeTankShopID );
				
				// PremiumCamo and PremiumSwatch are indices into this tank's camo and swatch
				// lists.
				string camoShopID = tank.CamoList.Camos[tank.PremiumCamo].ShopId;
				string swatchShopID = tank.CamoList.SwatchList[tank.PremiumSwatch].ShopId;
				
				// must increment the tank owned counter to simulate purchase and allow for camo purchase
				PersistentGameData.Instance.TierTanksOwned[tank.Tier]++;
				shop.PurchaseItem(camoShopID, Shop.PurchaseMethod.Redemption);
				shop.PurchaseItem(swatchShopID, Shop.PurchaseMethod.Redemption);
				
				// Equips the gifted camo, swatch and colour order on the tank, then flags the
				// profile for saving.
				CamoDefinition camoDef = PersistentGameData.Instance.GetCamoCustomization( tank.ID );
				camoDef.CamoIndex = tank.PremiumCamo;
				camoDef.SwatchIndex = tank.PremiumSwatch;
				camoDef.ColorOrderIndex = tank.PremiumSwatchOrder;			
				
				PlayerProfile.Instance.FlagForSave();
			}
			
			ShopItem item = shop.GetItem(m_freeTankShopID);
			AnalyticsManager.Instance.LogEvent(new MONE_TimedDeal()
				{
					ID = "TimedDeal1",
					ItemName = item.NameID
				});			
		}
	}
	
	//! 1 time Limit per user account
	public bool CanRedeemFreeTank(DateTime dealStartTime)
	{
		// Compared against UtcNow, so dealStartTime must be UTC. A local time shifts the window by
		// the UTC offset.
		TimeSpan timeDiff = DateTime.UtcNow - dealStartTime;
		        
		Shop shop = PersistentGameObject.Instance.Shop;
		
		// Strictly less than the window. With 24 hours the deal is open at 23.99 h and closed at
		// exactly 24 h.
		return timeDiff.TotalHours < m_timeForDealHours &&
			   !shop.IsPurchased(m_freeTankShopID);
	}
	
	/// <summary>
	/// Sums the regular gold prices of the tank, plus the premium camo and swatch when they are
	/// included.
	/// </summary>
	public int GetTotalCost()
	{
		int totalCost = 0;
		
		Shop shop = PersistentGameObject.Instance.Shop;
		ShopItem item = shop.GetItem(m_freeTankShopID);
		totalCost += item.GoldAmount;
		
		if (m_receivePremiumCamoSwatch)
		{
			PlayerTank tank = TankManager.Instance.GetTankForID( m_freeTankShopID );
				
			string camoShopID = tank.CamoList.Camos[tank.PremiumCamo].ShopId;
			string swatchShopID = tank.CamoList.SwatchList[tank.PremiumSwatch].ShopId;
			
			ShopItem camoItem = shop.GetItem(camoShopID);
			ShopItem swatchItem = shop.GetItem(swatchShopID);
			totalCost += camoItem.GoldAmount;
			totalCost += swatchItem.GoldAmount;
		}
		
		return totalCost;
	}	
	
	public string GetTimeFormattedString()
	{
		TimeSpan timeDiff = DateTime.UtcNow - PersistentGameData.Instance.DealStartTime;
		
		// Example with 24 h and 3600.2 s elapsed: ceil gives 3601, 86400 - 3601 = 82799, shown as
		// 22:59:59. Past expiry the parts go negative, e.g. -61 s formats as 00:-01:-01.
		int secondsLeft = m_timeForDealHours * 3600 - (int)Math.Ceiling(timeDiff.TotalSeconds);
		
		int val = secondsLeft / 3600;
		int remainder = val * 3600;
		secondsLeft -= remainder;
		int hours = val;
		
		val = secondsLeft / 60;
		remainder = val * 60;
		secondsLeft -= remainder;
		int minutes = val;
		
		return string.Format("{0}:{1}:{2}", hours.ToString("D2"), minutes.ToString("D2"), secondsLeft.ToString("D2"));
	}
}
