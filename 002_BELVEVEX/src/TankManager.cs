/*
 * Holds the tank and upgrade catalogue and answers lookups on it: player tanks by ID, any tank by
 * name or ID, enemy tanks by tier, per-tank stats and TPI scores. The first instance to wake
 * becomes the static Instance, counts player tanks per tier and listens for shop deliveries. Every
 * instance builds its metadata table and empty lookup caches, and listens for ServerDataManager
 * loads if that manager already exists. A load applies server data over existing assets in place:
 * bundle contents are copied onto matching objects, and grouped entries are imported into upgrades
 * by name. Caches fill on first lookup and are not reset by SetAllTanks or by a server load.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class TankManager : MonoBehaviour 
{
	/// <summary>
	/// Player tanks used for ID lookups, tier counts, best TPI and per-tier stat maxima.
	/// </summary>
	[SerializeField] private List<PlayerTank> m_tanks;
	/// <summary>
	/// Every tank asset, both player and enemy; name, ID and enemy-tier lookups search this, and
	/// SetAllTanks replaces it.
	/// </summary>
	[SerializeField, HideInInspector] private List<Tank> m_allTanks;
	[SerializeField, HideInInspector] private List<Upgrade> m_allUpgrades;
	[SerializeField] private CamoCompositor m_camoCompositorPrefab;
	/// <summary>
	/// Source for the TankInfo dictionary built in Awake; assigning through TankInfoList does not
	/// rebuild TankInfo.
	/// </summary>
	[SerializeField, HideInInspector] private List<TankMetaData> m_tankInfo;
	/// <summary>
	/// TPI formula entries, chosen by tank tier in UpdateTankTPI.
	/// </summary>
	[SerializeField] private TPIData[] m_tpiData;
	

 	private static TankManager ms_instance;
	
	/// <summary>
	/// Stays 0 when m_tanks is empty, which gives a one-slot tier count array.
	/// </summary>
	private int m_highestTier = 0;
	/// <summary>
	/// Indexed by tier, with length HighestTier + 1.
	/// </summary>
	private int[] m_numOfTanksInEachTier;
	
	/// <summary>
	/// Filled on demand by GetTankStats, keyed by tank ID.
	/// </summary>
	private Dictionary<string, TankStats> m_tankStats;
	
	/// <summary>
	/// Name and ID caches for GetTank and GetAnyTankForID; a miss is not cached, so an unknown key
	/// searches m_allTanks on every call.
	/// </summary>
	private Dictionary<string, Tank> m_tankLUT;
	private Dictionary<string, Tank> m_tankIDLUT;
	
	/// <summary>
	/// Enemy tank arrays per tier, built once on the first request for that tier.
	/// </summary>
	private Dictionary<int, EnemyTank[]> m_enemyTankLUT;

	public static TankManager Instance { get { return ms_instance; } }
	/// <summary>
	/// Each read copies the list into a new array.
	/// </summary>
	public PlayerTank[] Tanks { get { return m_tanks.ToArray(); } }
	public List<Tank> AllTanks { get { return m_allTanks; } }
	public List<Upgrade> AllUpgrades { get { return m_allUpgrades; } }
 	public int HighestTier { get { return m_highestTier; } }
	public int[] NumOfTanksInEachTier { get { return m_numOfTanksInEachTier; } }
	public CamoCompositor CamoCompositorPrefab { get { return m_camoCompositorPrefab; } }
	public List<TankMetaData> TankInfoList
	{
		get { return m_tankInfo; }
		set { m_tankInfo = value; }
	}
	
	public Dictionary<string, TankMetaData> TankInfo { get; private set; }

	private void Awake()
	{
		// Only the first instance sets Instance and subscribes to deliveries; later instances
		// still build the tables below.
		if(ms_instance == null)
		{
			ms_instance = this;
			
			Shop.ItemHasBeenDelivered += OnItemDelivered;
			
			// NOTE: PersistentGameData may no longer exist at this point. 
			CalculateHighestTier();
			CalculateNumOfTanksInEachTier();
		}
		
		// Null entries are skipped, and for duplicate names the first entry wins.
		TankInfo = new Dictionary<string, TankMetaData>();
		
		foreach(TankMetaData info in m_tankInfo)
		{	
			if (info != null && !TankInfo.ContainsKey(info.TankName) )
			{
				TankInfo.Add(info.TankName, info);
			}
		}
		
		m_tankStats = new Dictionary<string, TankStats>();
		m_tankLUT = new Dictionary<string, Tank>();
		m_tankIDLUT = new Dictionary<string, Tank>();
		m_enemyTankLUT = new Dictionary<int, EnemyTank[]>();
		
		// If ServerDataManager does not exist yet at Awake, this instance never receives server
		// updates.
		if(ServerDataManager.Instance != null)
		{
			ServerDataManager.Instance.OnLoaded += OnTanksUpdate;
		}
	}
	
	void OnDestroy()
	{
		if(ServerDataManager.Instance != null)
		{
			ServerDataManager.Instance.OnLoaded -= OnTanksUpdate;
		}
		
		if(ms_instance == this)
		{
			Shop.ItemHasBeenDelivered -= OnItemDelivered;		
		}
	}
	
	/// <summary>
	/// The two bundle loads run as coroutines and finish at least a frame later, so their copies
	/// land after the group imports below have already run.
	/// </summary>
	void OnTanksUpdate()
	{

		byte[] data = ServerDataManager.Instance.GetData("tanks");
		if(data != null)
		{
			StartCoroutine(LoadTanksUpdate(data));

		}
		
		data = ServerDataManager.Instance.GetData("upgrades_asset");
		if(data != null)
		{
			StartCoroutine(LoadUpgradesUpdate(data));	
		}
		
		// Defaults are imported before the "upgrades" group; entries are matched to upgrade asset
		// names case-insensitively, and unmatched entries are ignored.
		var infos = ServerDataManager.Instance.GetDataByGroup("upgrade_defaults");
		if(infos != null)
		{
			foreach( var info in infos)
			{
				if(info.Data != null)
				{
					var upgrade = m_allUpgrades.Find( u =>
					{
						return u.name.Equals(info.Id, System.StringComparison.CurrentCultureIgnoreCase);
					
					});
					
					if(upgrade != null)
					{
						upgrade.ImportDefaults(info.Data);
						
					}
				}
			}
		}
		
		infos = ServerDataManager.Instance.GetDataByGroup("upgrades");
		if(infos != null)
		{
			foreach( var info in infos)
			{
				if(info.Data != null)
				{
					var upgrade = m_allUpgrades.Find( u =>
					{
						return u.name.Equals(info.Id, System.StringComparison.CurrentCultureIgnoreCase);
					
					});
					
					if(upgrade != null)
					{
						upgrade.Import(info.Data);
						
					}
				}
			}
		}
	}
		
	
	
	/// <summary>
	/// A failed bundle only logs an error; the tanks keep their current data.
	/// </summary>
	IEnumerator LoadTanksUpdate(byte[] data)
	{
	
		var bundle_request = AssetBundle.CreateFromMemory(data);
		yield return bundle_request;
		if(bundle_request.isDone && bundle_request.assetBundle != null)
		{
			UpdateTanks(bundle_request.assetBundle);

			
		}
		else
		{
			
			Debug.LogError("Failed to create Bundle From Memory.");
		}
		
		yield return null;
	}
	
	/// <summary>
	/// Only tanks already known by name are updated, by copying onto the existing object; tanks in
	/// the bundle with no match are ignored.
	/// </summary>
	void UpdateTanks(AssetBundle bundle)
	{
		var tanks = bundle.LoadAll(typeof(Tank));
		foreach(var o in tanks)
		{
			if(o is Tank)
			{
				var newTank = o as Tank;
				
				var currentTank = GetTank(newTank.name);
				if(currentTank != null)
				{
					currentTank.Copy(newTank);
				}
			}
		}
	}
	
	IEnumerator LoadUpgradesUpdate(byte[] data)
	{
			Debug.Log("CREATE UPGRADES FROM MEMORY");
		var bundle_request = AssetBundle.CreateFromMemory(data);
		yield return bundle_request;
		if(bundle_request.isDone && bundle_request.assetBundle != null)
		{
			var objects = bundle_request.assetBundle.LoadAll(typeof(Object));
			

			foreach(var obj in objects)
			{
				if(obj is Upgrade)
				{
					
					
					var newUpgrade = obj as Upgrade;
				        
					// Bundle upgrades are matched by VehicleID, whereas the server group imports
					// above match by asset name.
					var original = m_allUpgrades.Find(t => t.VehicleID == newUpgrade.VehicleID);
					
					if(original != null)
					{
						original.Copy(newUpgrade);
						
					}
				}
			}
		}
		else
		{
			Debug.LogError("Failed to create Bundle From Memory.");
		}
		
		yield return null;
	}

	public void ChangeTank(string id)
	{
		PersistentGameData.Instance.SetCurrentTank(GetTankForID(id));
	}

	/// <summary>
	/// Linear search of m_tanks; a null or empty id returns null without asserting.
	/// </summary>
	public PlayerTank GetTankForID(string id)
	{
		for(int i = 0; i < m_tanks.Count; ++i)
		{
			if(m_tanks[i].ID == id)
			{
				return m_tanks[i];
			}
		}
		if (id != null && id != string.Empty) 
		{
			DebugUtils.Assert("TankManager::GetTankForID - ID supplied does not correspond to a PlayerTank. ID = " + id);
		}
		
		return null;
	}

	/// <summary>
	/// Leaves out tanks awaiting delivery and ids with no PlayerTank. With includePremium false,
	/// only items whose CashAmount is above 0 are kept, so a tank priced 0 in cash is skipped.
	/// </summary>
	public PlayerTank[] GetUnownedTanksOnTier(int tier, bool includePremium)
	{
		List<PlayerTank> ret = new List<PlayerTank>();

		Shop shop = PersistentGameObject.Instance.Shop;
		TankManager tankManager = TankManager.Instance;
		ShopItem[] unownedTanks = shop.GetUnownedItemsOfType(ShopItem.ShopItemType.Tank);
		
		if(unownedTanks.Length > 0)
		{
			for(int i = 0; i < unownedTanks.Length; ++i)
			{
				if(!PersistentGameData.Instance.IsWaitingForDelivery(unownedTanks[i].ItemID))
				{
					PlayerTank tank = tankManager.GetTankForID(unownedTanks[i].ItemID);
					
					if(tank != null && tank.Tier == tier)
					{
						if(includePremium || (!includePremium && unownedTanks[i].CashAmount > 0))
						{
							ret.Add(tank);
						}
					}
				}
			}
		}
		
		return ret.ToArray();
	}

	/// <summary>
	/// Owned tank ids come from the shop and are mapped to PlayerTanks, keeping those on the
	/// requested tier.
	/// </summary>
	public PlayerTank[] GetOwnedTanksInTier(int tier)
	{
		List<PlayerTank> ret = new List<PlayerTank>();
		
		Shop shop = PersistentGameObject.Instance.Shop;
		TankManager tankManager = TankManager.Instance;
		ShopItem[] ownedTanks = shop.GetOwnedItemsOfType(ShopItem.ShopItemType.Tank);
		
		if(ownedTanks.Length > 0)
		{
			for(int i = 0; i < ownedTanks.Length; ++i)
			{
				PlayerTank tank = tankManager.GetTankForID(ownedTanks[i].ItemID);
				// GetTankForID may return null for an unknown id, which is skipped here.
				if (tank != null && tank.Tier == tier)
				{
					ret.Add(tank);
				}
			}
		}
		
		return ret.ToArray();
	}

	/// <summary>
	/// For each upgrade item of the current tank, the next level is the bought level plus one; for
	/// example, bought level 2 looks up Levels[3]. Levels above 4 count as fully bought. Returns
	/// null when persistent data or the current tank is missing.
	/// </summary>
	public ShopItem GetCheapestAffordableUpgrade()
	{
		ShopItem cheapestUpgradeShopItem = null; 
		PersistentGameData pgd = PersistentGameData.Instance;
		
		PersistentGameObject pgo = PersistentGameObject.Instance;
				
		if (pgd != null && pgo != null && pgd.CurrentTank != null)
		{
			Upgrade upgrades = pgd.CurrentTank.Upgrades;
			
			for(int i = 0; i < upgrades.Items.Count; i++)
			{				
				//find the next 'purchased' level number
				int level = pgd.GetBoughtUpgradeLevelForTank(pgd.CurrentTankID, i) + 1;
				
				//ignore ones we already have full
				if(level <= 4)
				{
					//get the shopitem for the current level next upgrade
					ShopItem shopitem = pgo.Shop.GetItem(upgrades.Items[i].Levels[level].ShopId);
					
					//if this upgrade is cheaper 
					if(cheapestUpgradeShopItem == null && pgo.Shop.CanPurchase(shopitem, Shop.PurchaseMethod.Cash) || cheapestUpgradeShopItem != null && shopitem.CashAmount < cheapestUpgradeShopItem.CashAmount)
					{
						cheapestUpgradeShopItem = shopitem;
					}
				}
			}
		}

		return cheapestUpgradeShopItem;
	}

	/// <summary>
	/// Must run before CalculateNumOfTanksInEachTier, which sizes its array from this result.
	/// </summary>
	private void CalculateHighestTier()
	{
		for(int i = 0; i < m_tanks.Count; i++)
		{
			if(m_tanks[i].Tier > m_highestTier)
			{
				m_highestTier = m_tanks[i].Tier;
			}
		}
	}

	private void CalculateNumOfTanksInEachTier()
	{
		// Example: tiers 1, 1 and 3 give highest tier 3, an array of length 4, and counts [0, 2,
		// 0, 1].
		m_numOfTanksInEachTier = new int[m_highestTier + 1];
		
		for(int i = 0; i < m_numOfTanksInEachTier.Length; i++)
		{
			m_numOfTanksInEachTier[i] = 0;
		}
		
		for(int i = 0; i < m_tanks.Count; i++)
		{
			m_numOfTanksInEachTier[m_tanks[i].Tier]++;
		}
	}
	
	/// <summary>
	/// A delivered tank becomes the current tank only when no tank is selected yet.
	/// </summary>
	private void OnItemDelivered(string itemID)
	{
		if(PersistentGameObject.Instance != null)
		{
			Shop shop = PersistentGameObject.Instance.Shop;
			ShopItem shopItem = shop.GetItem(itemID);
			
			if(PersistentGameData.Instance.CurrentTank == null && shopItem.ItemType == ShopItem.ShopItemType.Tank)
			{
				PersistentGameData.Instance.SetCurrentTank(Instance.GetTankForID(itemID));
			}
		}
	}

	/// <summary>
	/// The first call for a tank ID creates and loads its stats; later calls return that cached
	/// object without reloading.
	/// </summary>
	public TankStats GetTankStats(Tank  tank)
	{
		TankStats stats = null;
		if(!m_tankStats.TryGetValue(tank.ID, out stats))
		{
			stats = new TankStats();
			stats.Tank = tank;
			stats.Load();
            m_tankStats.Add(tank.ID, stats);
		}
		
		return stats;
	}

	/// <summary>
	/// Highest TPI among purchased player tanks, computed with tune-up off; returns 0 when none are
	/// purchased, and a -1 result never beats that.
	/// </summary>
	public int GetBestTPI()
	{
		Shop shopInstance = PersistentGameObject.Instance.Shop;
	
		int tpi = 0;
		
		foreach(PlayerTank tank in m_tanks)
		{	
			if(shopInstance.IsPurchased(tank.ID))
			{
				int tmptpi =  GetTankTPI(tank, false);
				
				if( tmptpi > tpi)
				{
					tpi = tmptpi;	
				}
			}
		}
		
		return tpi;
	}
	
	/// <summary>
	/// Returns 100 when PersistentGameData is absent. Player tanks apply tune-up if any tune-ups
	/// exist; other tanks use no upgrade levels and no tune-up.
	/// </summary>
	public int GetTankTPI(Tank tank)
	{
		if(PersistentGameData.Instance == null)
		{
			return 100;
		}
		
		if(tank is PlayerTank)
		{
			bool tuneUp = PersistentGameData.Instance.TotalTuneUps() > 0;
			return GetTankTPI(tank, tuneUp);
		}
		else
		{
			return GetTankTPI(tank, null, false);
		}
	}
	
	public int GetTankTPI(Tank tank, bool tuneUp)
	{
		if(tank is PlayerTank)
		{
			var playerTank = tank as PlayerTank;
			int[] upgradeLevels = playerTank.GetUpgradeLevels();
			return GetTankTPI(tank, upgradeLevels, tuneUp);
		}
		else
		{
			return GetTankTPI(tank, null, false);
		}
	}
	
	private Tank FindOriginalTank(Tank tank)
	{
		return GetTank(tank.name);
	}
	
	/// <summary>
	/// Caches only successful name matches.
	/// </summary>
	public Tank GetTank(string name)
	{
		Tank match = null;
		if(!m_tankLUT.TryGetValue(name, out match))
		{
			match = m_allTanks.Find(t => t.name == name);
			if(match != null)
			{
				m_tankLUT.Add(name, match);	
			}
		}
		
		return match;
	}

	public Tank GetAnyTankForID(string id)
	{
		Tank match = null;
		if(!m_tankIDLUT.TryGetValue(id, out match))
		{
			match = m_allTanks.Find(t => t.ID == id);
			if(match != null)
			{
				m_tankIDLUT.Add(id, match);	
			}
		}
		
		return match;
	}
	
	/// <summary>
	/// Resolves the argument to the catalogue tank of the same name, so the cached TPI lives on
	/// that object; returns -1 if the name is not in m_allTanks. The score is recalculated only
	/// when the tank reports it dirty for these arguments.
	/// </summary>
	public int GetTankTPI(Tank tank, int[] upgradeLevels, bool applyTuneUp)
	{
		tank = FindOriginalTank(tank);
		
		if(tank != null)
		{
			if( tank.IsTPIDirty(upgradeLevels,applyTuneUp))
			{
				UpdateTankTPI(tank, upgradeLevels, applyTuneUp);
			}
			
			return tank.TPI;
		}
		else
		{
			return -1;
		}
	}
	
	/// <summary>
	/// Every entry is visited and the last match wins, whether it matches the exact tier or is a -1
	/// wildcard. Example: entries for tier 2 then -1, on a tier-2 tank, keep the wildcard result.
	/// With no match, -1 is stored.
	/// </summary>
	public void UpdateTankTPI(Tank tank, int[] upgradeLevels, bool applyTuneUp)
	{
		int tpi = -1;
		
		foreach(TPIData d in m_tpiData)
		{
			if(d.TankTier == tank.Tier)
			{
				tpi = d.CalculateTPI(tank, applyTuneUp, upgradeLevels);
			}
			else if (d.TankTier == -1)
			{
				tpi = d.CalculateTPI(tank, applyTuneUp, upgradeLevels);
			}
		}
		
		tank.SetTPI(tpi, upgradeLevels, applyTuneUp);
	}
	
	
	//New method that does not limit it to tiers.	
	public int GetMaximumPossibleStatValue(PlayerTank playerTank, string propertyID)
	{		
		int maxStat = 0;
		//Get It's default stat
		Property defaultStat = playerTank.Upgrades.GetDefaultPropertyForID(propertyID);
		if(defaultStat != null) maxStat = defaultStat.Value;
			
		//Count from Levels		
		for(int j = 0; j < playerTank.Upgrades.Items.Count; j++)
		{
			//Get it's maximum level.
			Property stat = playerTank.Upgrades.Items[j].Levels[PlayerTank.MaxLevel].GetPropertyForID(propertyID);
			if(stat != null && stat.Value > 0)
			{
				maxStat += stat.Value;
			}
		}
				
		return maxStat;
	}
	
	/// <summary>
	/// Maximum of GetMaximumPossibleStatValue over player tanks on the same tier, never below 0.
	/// </summary>
	public int GetMaximumPossibleStatValueInTier(PlayerTank playerTank, string propertyID)
	{
		int tier = playerTank.Tier;
		int maxStat = 0;
		
		for(int i = 0; i < Instance.Tanks.Length; i++)
		{
			PlayerTank tempTank = Instance.Tanks[i];
			if(tempTank.Tier != tier)	continue;
			
			int stat = GetMaximumPossibleStatValue(tempTank, propertyID);
			
			if(stat > maxStat)	maxStat = stat;
		}
		
		return maxStat;
	}
	
	/// <summary>
	/// Sorts by tier ascending, then by the localised description strings.
	/// </summary>
	public static int TankSortComparison(Tank tankOne, Tank tankTwo)
	{
		if(tankOne.Tier < tankTwo.Tier)	return -1;
		else if(tankOne.Tier > tankTwo.Tier)	return 1;
		
		var strOne = Localiser.Instance.GetString(tankOne.Description);
		var strTwo = Localiser.Instance.GetString(tankTwo.Description);
		
		return strOne.CompareTo(strTwo);
	}
	
	/// <summary>
	/// Replaces and sorts the catalogue; name, ID and enemy caches keep their earlier entries.
	/// </summary>
	public void SetAllTanks(Tank[] tanks)
	{
		m_allTanks.Clear();
		
		m_allTanks.AddRange(tanks);
		m_allTanks.Sort(TankSortComparison);
		
	}
	
	public void SetAllUpgrades(Upgrade[] upgrades)
	{
		m_allUpgrades.Clear();
		m_allUpgrades.AddRange(upgrades);
		
	}
	
	
	public EnemyTank[] GetEnemyTanksForTier(int tier)
	{
		
		if(!m_enemyTankLUT.ContainsKey(tier))
		{
			List<EnemyTank> tanks = new List<EnemyTank>();
			// The exact type match leaves out subclasses of EnemyTank.
			var alltanks = m_allTanks.FindAll(t => t.GetType() == typeof(EnemyTank) && t.Tier == tier).ToArray();
			for(int i = 0; i < alltanks.Length; ++i)
			{
				tanks.Add((EnemyTank)alltanks[i]);
			}
			
			m_enemyTankLUT.Add(tier, tanks.ToArray());
		}
		return m_enemyTankLUT[tier];
	}
}
