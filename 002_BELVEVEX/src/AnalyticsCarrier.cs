/*
 * Builds analytics events for popup responses and shop purchases, then passes them to
 * AnalyticsManager. Shop and delivery events take item details from the static "staged" event
 * objects, which other code must fill before it calls the handler; the handler copies those values
 * into a fresh event. Each handler then adds the cost, the currency and the player's cash, gold
 * and level from PersistentGameData, and logs the event as its concrete type. Popup responses are
 * sorted by popup type, or for other popups by body key, into tank-discount, supplies or VIP
 * notification events.
 */
using System;
using System.Collections.Generic;

public static class AnalyticsCarrier
{
	public static Guid GAME_BattleCompleted_Guid;

	public static bool HasUsedFastForward = false;

	static Dictionary<string, int> ep;

	/// <summary>
	/// Contains data necessary when logging the 'tank discount shown' event
	/// </summary>
	public static MONE_Notification_TankDiscountOffer TankDiscountShownEvent = new MONE_Notification_TankDiscountOffer();

	/// <summary>
	/// Contains data necessary for when logging an in-game, tank purchase event
	/// </summary>
	public static MONE_Purchase_Tank PurchaseTankEvent = new MONE_Purchase_Tank();
	/// <summary>
	/// Staged tank name; HandleInstantDelivery copies it into each instant tank delivery event it
	/// logs.
	/// </summary>
	public static MONE_Purchase_InstantTankDelivery InstantTankDelivery = new MONE_Purchase_InstantTankDelivery();

	/// <summary>
	/// Contains data necessary for when logging an in-game, paint job purchase event
	/// </summary>
	public static MONE_Purchase_PaintJob PurchasePaintJob = new MONE_Purchase_PaintJob();

	/// <summary>
	/// Contains data necessary for when logging an in-game, camo purchase event
	/// </summary>
	public static MONE_Purchase_Camo PurchaseCamo = new MONE_Purchase_Camo();

	/// <summary>
	/// Contains data necessary for when logging an in-game, tune-up purchase event
	/// </summary>
	public static MONE_Purchase_Tuneups PurchaseTuneups = new MONE_Purchase_Tuneups();

	/// <summary>
	/// Contains data necessary for when logging an in-game, upgrade purchase event
	/// </summary>
	public static MONE_Purchase_Upgrade PurchaseUpgrade = new MONE_Purchase_Upgrade();
	/// <summary>
	/// Staged upgrade level and type; HandleInstantDelivery copies them into each instant upgrade
	/// delivery event it logs.
	/// </summary>
	public static MONE_Purchase_InstantUpgradeDelivery InstantUpgradeDelivery = new MONE_Purchase_InstantUpgradeDelivery();

	public static void HandlePopupResponse(Type popupType, string body, string response)
	{
		// Uses the current frontend screen's name as the trigger source, or "BattleScene" when no
		// FrontendManager instance exists.
		HandlePopupResponse(popupType, body, response, (FrontendManager.Instance != null) ? FrontendManager.Instance.CurrentScreen.name : "BattleScene");
	}

	public static void HandlePopupResponse(Type popupType, string body, string response, string triggeredFrom)
	{
		// When no AnalyticsManager instance exists, nothing is logged.
		if (AnalyticsManager.Instance != null)
		{
			if (popupType == typeof(TankDealPopup))
			{
				// The shared static event is reused, so fields set earlier by other code stay and
				// only Response changes; triggeredFrom is not recorded for this popup.
				TankDiscountShownEvent.Response = response;
				AnalyticsManager.Instance.LogEvent(TankDiscountShownEvent);
			}
			else if (popupType == typeof(SuppliesPopup))
			{
				AnalyticsManager.Instance.LogEvent(new MONE_Notification_Supplies
				{
					Response = response,
					TriggeredFrom = triggeredFrom,
					PlayerLevel = PersistentGameData.Instance.PlayerLevel
				});
			}
			else if (popupType == typeof(VIPPopup))
			{
				AnalyticsManager.Instance.LogEvent(new MONE_Notification_VIP
				{
					Response = response,
					TriggeredFrom = triggeredFrom
				});
			}
			else
			{
				// Any other popup logs a VIP notification only when its body is one of these two
				// upsell keys; any other body logs nothing.
				switch (body)
				{
				case "id_app_vip_upsell_1_body":
				case "id_app_vip_upsell_2_body":
					AnalyticsManager.Instance.LogEvent(new MONE_Notification_VIP
					{
						Response = response,
						TriggeredFrom = triggeredFrom
					});
					break;
				}
			}
		}
	}

	/// <summary>
	/// Logs a purchase made through the shop; the cost is scaled by modifier, where 1 means full
	/// price.
	/// </summary>
	public static void HandleShopPurchase(ShopItem item, Shop.PurchaseMethod method, int cost, float modifier)
	{
		MONE_Purchase mONE_Purchase = null;
		switch (item.ItemType)
		{
		case ShopItem.ShopItemType.Tank:
		{
			// Only the tank name is looked up here; it falls back to "Unknown" when TankManager
			// has no tank for the ID.
			PlayerTank tankForID = TankManager.Instance.GetTankForID(item.ItemID);
			string tankName = (tankForID != null) ? tankForID.Description : "Unknown";
			mONE_Purchase = new MONE_Purchase_Tank
			{
				TankName = tankName
			};
			break;
		}
		case ShopItem.ShopItemType.Camo:
			mONE_Purchase = new MONE_Purchase_Camo
			{
				CamoName = PurchaseCamo.CamoName
			};
			break;
		case ShopItem.ShopItemType.Swatch:
			mONE_Purchase = new MONE_Purchase_PaintJob
			{
				PaintJobName = PurchasePaintJob.PaintJobName
			};
			break;
		case ShopItem.ShopItemType.TuneUp:
			mONE_Purchase = new MONE_Purchase_Tuneups
			{
				AmountOfTuneups = PurchaseTuneups.AmountOfTuneups
			};
			break;
		case ShopItem.ShopItemType.Upgrade:
			mONE_Purchase = new MONE_Purchase_Upgrade
			{
				UpgradeLevel = PurchaseUpgrade.UpgradeLevel,
				UpgradeType = PurchaseUpgrade.UpgradeType
			};
			break;
		}
		// An item type not handled above leaves the event null, so nothing is logged.
		if (mONE_Purchase != null)
		{
			// The scaled cost is truncated to an int, e.g. cost 1000 with modifier 0.75 logs 750.
			mONE_Purchase.Cost = (int)((float)cost * modifier);
			mONE_Purchase.CurrencyUsed = method.ToString();
			// Balances are read at logging time, not from the purchase.
			mONE_Purchase.Cash = PersistentGameData.Instance.Cash;
			mONE_Purchase.Gold = PersistentGameData.Instance.Gold;
			mONE_Purchase.PlayerLevel = PersistentGameData.Instance.PlayerLevel;
			switch (item.ItemType)
			{
			case ShopItem.ShopItemType.Tank:
				AnalyticsManager.Instance.LogEvent(mONE_Purchase as MONE_Purchase_Tank);
				// Any discounted tank logs a second offer event, e.g. modifier 0.75 gives Discount
				// (1 - 0.75) * 100 = 25; a modifier above 1 gives a negative value.
				if (modifier != 1f)
				{
					AnalyticsManager.Instance.LogEvent(new MONE_BoughtTankWithOffer
					{
						PlayerLevel = PersistentGameData.Instance.PlayerLevel,
						Cost = mONE_Purchase.Cost,
						Discount = (int)((1f - modifier) * 100f)
					});
				}
				break;
			case ShopItem.ShopItemType.Camo:
				AnalyticsManager.Instance.LogEvent(mONE_Purchase as MONE_Purchase_Camo);
				break;
			case ShopItem.ShopItemType.Swatch:
				AnalyticsManager.Instance.LogEvent(mONE_Purchase as MONE_Purchase_PaintJob);
				break;
			case ShopItem.ShopItemType.TuneUp:
				AnalyticsManager.Instance.LogEvent(mONE_Purchase as MONE_Purchase_Tuneups);
				break;
			case ShopItem.ShopItemType.Upgrade:
				AnalyticsManager.Instance.LogEvent(mONE_Purchase as MONE_Purchase_Upgrade);
				break;
			}
		}
	}

	/// <summary>
	/// Only Tank and Upgrade items are logged; the cost is recorded unscaled and the currency is
	/// always "Gold".
	/// </summary>
	public static void HandleInstantDelivery(ShopItem item, int cost)
	{
		MONE_Purchase mONE_Purchase = null;
		switch (item.ItemType)
		{
		case ShopItem.ShopItemType.Tank:
			mONE_Purchase = new MONE_Purchase_InstantTankDelivery
			{
				TankName = InstantTankDelivery.TankName
			};
			break;
		case ShopItem.ShopItemType.Upgrade:
			mONE_Purchase = new MONE_Purchase_InstantUpgradeDelivery
			{
				UpgradeLevel = InstantUpgradeDelivery.UpgradeLevel,
				UpgradeType = InstantUpgradeDelivery.UpgradeType
			};
			break;
		}
		if (mONE_Purchase != null)
		{
			mONE_Purchase.Cost = cost;
			mONE_Purchase.CurrencyUsed = "Gold";
			mONE_Purchase.Cash = PersistentGameData.Instance.Cash;
			mONE_Purchase.Gold = PersistentGameData.Instance.Gold;
			mONE_Purchase.PlayerLevel = PersistentGameData.Instance.PlayerLevel;
			switch (item.ItemType)
			{
			case ShopItem.ShopItemType.Tank:
				AnalyticsManager.Instance.LogEvent(mONE_Purchase as MONE_Purchase_InstantTankDelivery);
				break;
			case ShopItem.ShopItemType.Upgrade:
				AnalyticsManager.Instance.LogEvent(mONE_Purchase as MONE_Purchase_InstantUpgradeDelivery);
				break;
			}
		}
	}
}
