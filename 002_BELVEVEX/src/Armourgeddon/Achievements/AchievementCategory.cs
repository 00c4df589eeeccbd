/*
 * Lists the kinds of progress an achievement can track, such as kills, cash and gold spent or
 * earned, shop purchases, battle performance, shared photos, friend invites and VIP status.
 */
#region Using Directives.


#endregion Using Directives.

namespace Armourgeddon.Achievements
{
	public enum AchievementCategory
	{
		/// <summary>
		/// Comes first, so a default-initialised category has this value.
		/// </summary>
		None,
		NumberOfKills,
		CashSpent,
		GoldSpent,
		CashEarned,
		GoldEarned,
		PlayerLevel,
		MissionProgression,
		NumberOfEngagementsCompleted,
		NumberOfPerfectOneShotKill,
		NumberOfConsecutivePerfectShotsPerBattle,
		DamageDealtPerShot,
		TotalDamgeDealt,
		ConsecutiveWins,
		TuneUpPurchased,
		TotalCamosPurchased,
		TotalMaxedOutTankCamoPurchased,
		TotalSwatchesPurchase,
		TotalMaxedOutTankSwatchPurchased,
		TotalTanksPurchased,
		TotalUpgradesPurchased,
		TotalMaxedOutUpgradePurchased,
		TotalMaxedOutTankUpgradePurchased,
		TotalMaxedOutTankUpgradeCamoSwatchPurchased,
		TotalHurriedDeliveries,
		MaxAllTankTierPurchased,
		TotalPhotosOfTankShared,
		TotalFriendInvites,
		VIPStatus,
		TotalUpgradesHurried
	}
}
