/*
 * Holds the player's saved values as public properties of one lazily created instance, and stores
 * them all as a single XmlSerializer string under one prefs key. Most methods that change a value
 * call FlagForSave, and nothing is written until SaveIfFlagged or SaveProfile runs. LoadProfile
 * deserializes a second instance and copies its serializable properties onto the live one. Tank
 * paint is read through a CamoDefinition cache, which SaveProfile writes back into the Camos list.
 * Ladder progress, daily reopen times, daily wins, shown flags and loss counts all share the
 * LadderEntry record, looked up by id through GetEntry and GetValue.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// The player's saved profile behind PersistentGameData. Every public read/write property that is not
/// [XmlIgnore] is saved as xml in the prefs under c_saveKey when flagged, and read back by LoadProfile.
/// </summary>
public class PlayerProfile
{
    /// <summary>
    /// Prefs key for the whole serialized profile; SaveGameExists, SaveProfile and LoadProfile all
    /// use it.
    /// </summary>
    private const string c_saveKey = "player_profile";
    /// <summary>
    /// Cap on the streak factor in ModifyDailyReward and ModifyDailyRewardTomorrow, so a streak of
    /// 7 still pays only 3 times the base reward.
    /// </summary>
    private const int c_maxDailyStreakMultiplier = 3;

    /// <summary>
    /// An item bought and still on its way; it arrives DeliveryTime seconds after PurchasedTime.
    /// </summary>
    public class WaitingForDeliveryItem
    {
        public string ItemID;
        public DateTime PurchasedTime;
        public int DeliveryTime;

        public int RemainingDeliveryTime
        {
            // PurchasedTime is compared with DateTime.UtcNow, so it is expected to be a UTC time.
            // The cast drops fractional seconds. Example: DeliveryTime 600, bought 250.7 seconds
            // ago gives 600 - 250 = 350; once the time has passed, Math.Max keeps the result at 0.
            get { return Math.Max(0, DeliveryTime - (int)(DateTime.UtcNow - PurchasedTime).TotalSeconds); }
        }
    }

    /// <summary>
    /// Bought and Equipped are indexed by upgrade slot and always hold the same length, because
    /// SetupUpgradesForTank and GetUpgradeEntry only ever replace them together.
    /// </summary>
    public class UpgradeEntry
    {
        public string TankID;
        public int[] Bought;
        public int[] Equipped;
    }

    public class CamoEntry
    {
        public string TankID;
        public int Camo;
        public int Swatch;
        public int ColorOrder;
    }

    /// <summary>
    /// One keyed record shared by several lists: Value holds ladder progress, daily win counts and
    /// loss counts; Time holds the reopen time in DailyTimes; Flag holds the shown state in
    /// DailyCompleteShown. LadderID is the key, and for LossCounts it is the mission type's enum
    /// name.
    /// </summary>
    public class LadderEntry
    {
        public string LadderID;
        public int Value;
        public DateTime Time;
        public bool Flag;
    }

    /// <summary>
    /// Created by Instance on first access; LoadProfile then fills it from the save in place, so
    /// references to the instance stay valid.
    /// </summary>
    private static PlayerProfile ms_instance;

    /// <summary>
    /// Set by FlagForSave and cleared at the start of SaveProfile, so many changes in a row lead to
    /// one write.
    /// </summary>
    private bool m_saveFlagged;
    private PlayerTank m_currentTank;
    private PlayerTank m_selectedArmsDealerTank;
    /// <summary>
    /// Cache of CamoDefinition objects by tank ID. Callers change the returned objects directly,
    /// and SaveProfile turns this cache into the Camos list.
    /// </summary>
    private Dictionary<string, CamoDefinition> m_camos = new Dictionary<string, CamoDefinition>();

    public PlayerProfile()
    {
        MusicEnabled = true;
        SFXEnabled = true;
        GarageTiltEnabled = true;
        PlayerLevel = 1;
        CurrentTankID = string.Empty;
        SelectedArmsDealerTankID = string.Empty;
        PlayerName = string.Empty;
        ChosenTankSessionLosses = string.Empty;
        // -1 stands for no successful mission yet, since 0 is a valid ladder id and mission
        // number.
        LastSuccessfulMissionLadderId = -1;
        LastSuccessfulMissionNumber = -1;
        // These counters start at Int32.MaxValue rather than 0, so a check of the form count >= N
        // already holds before the counted event first happens.
        NumBattlesSinceLastDeal = Int32.MaxValue;
        NumSessionsSinceInviteDisplayed = Int32.MaxValue;
        NumTimesAppLaunched = 1;
        ProfileCreationTime = DateTime.Now;
        DealStartTime = DateTime.UtcNow;
        LastDateRecorded = DateTime.UtcNow;
        // DateTime.MinValue stands for never. With LastDailyComplete at MinValue,
        // ConsecutiveDailyCount returns 0 and the next completion starts the streak at 1.
        TimeSinceInviteDisplayed = DateTime.MinValue;
        LastDailyComplete = DateTime.MinValue;
        TimeOfLastInAppPurchase = DateTime.MinValue;
        TierTanksOwned = new int[1];
        UnlockedTanks = new List<string>();
        OwnedTanks = new List<string>();
        UnlockedAchievementIds = new List<string>();
        PurchasedItemList = new List<string>();
        WaitingList = new List<WaitingForDeliveryItem>();
        Upgrades = new List<UpgradeEntry>();
        Camos = new List<CamoEntry>();
        LadderProgress = new List<LadderEntry>();
        DailyTimes = new List<LadderEntry>();
        DailyWins = new List<LadderEntry>();
        DailyCompleteShown = new List<LadderEntry>();
        LossCounts = new List<LadderEntry>();
    }

    /// <summary>
    /// Only builds a profile with the constructor defaults; reading the save takes a separate
    /// LoadProfile call.
    /// </summary>
    public static PlayerProfile Instance
    {
        get
        {
            if (ms_instance == null)
            {
                ms_instance = new PlayerProfile();
            }
            return ms_instance;
        }
    }

    /// <summary>
    /// True once SaveProfile has written the key at least once.
    /// </summary>
    public static bool SaveGameExists()
    {
        return SDDPrefs.HasKey(c_saveKey);
    }

    #region Saved values

    public bool IsVIP { get; set; }
    public string CurrentTankID { get; set; }
    public string SelectedArmsDealerTankID { get; set; }
    public List<string> UnlockedTanks { get; set; }
    public List<string> OwnedTanks { get; set; }
    public bool MusicEnabled { get; set; }
    public bool SFXEnabled { get; set; }
    public string PlayerName { get; set; }
    public int Cash { get; set; }
    public int CashEarned { get; set; }
    public int CashSpent { get; set; }
    public int Gold { get; set; }
    public int GoldEarned { get; set; }
    public int GoldSpent { get; set; }
    public int PlayerXP { get; set; }
    public int PlayerLevel { get; set; }
    public int CurrentUnlockedTier { get; set; }
    public int TotalTuneUps { get; set; }
    public int TotalNumberOfTanksKilled { get; set; }
    public int TotalConsecutiveWins { get; set; }
    public int TotalConsecutiveLosses { get; set; }
    public int TotalFriendsInvited { get; set; }
    public bool HasInvitedAnyFriends { get; set; }
    public int TotalPhotosOfTankShared { get; set; }
    public int TotalNumberOfSinglePerfectShotKill { get; set; }
    public int TotalConsectutivePerfectShotsPerBattle { get; set; }
    public int DamageDealtPerShot { get; set; }
    public int TotalDamgeDealt { get; set; }
    public int TotalHurriedDeliveries { get; set; }
    public int TotalUpgradeHurriedDeliveries { get; set; }
    public int TotalCamosPurchased { get; set; }
    public int TotalSwatchesPurchased { get; set; }
    public int TotalTanksPurchased { get; set; }
    public int TotalUpgradesPurchased { get; set; }
    public int TotalMaxedOutUpgradePurchased { get; set; }
    public int TotalMaxedOutTankUpgradePurchased { get; set; }
    public int TotalMaxedOutTankCamoPurchased { get; set; }
    public int TotalMaxedOutTankSwatchPurchased { get; set; }
    public int TotalMaxedOutTankUpgradeCamoSwatchPurchased { get; set; }
    public int MaxAllTankTierPurchased { get; set; }
    public int[] TierTanksOwned { get; set; }
    public int LastSuccessfulMissionLadderId { get; set; }
    public int LastSuccessfulMissionNumber { get; set; }
    public int TotalEngagementsCompleted { get; set; }
    public List<string> UnlockedAchievementIds { get; set; }
    public bool HasFacebookPublishPermissions { get; set; }
    public bool HasExperiencedDeliveryTime { get; set; }
    public DateTime ProfileCreationTime { get; set; }
    public int NumSessionsSinceFirstUpsell { get; set; }
    public int NumSessionsSinceSecondUpsell { get; set; }
    public int NumBattlesSinceLastDeal { get; set; }
    public int NumBattlesInLowerTier { get; set; }
    public int TotalWins { get; set; }
    public int TotalLosses { get; set; }
    public int TotalScore { get; set; }
    public int NumBattlesPassedInSession { get; set; }
    public int NumTimesAppLaunched { get; set; }
    public int NumLossesWithTankInSession { get; set; }
    public string ChosenTankSessionLosses { get; set; }
    public int UpgradePartCriteriaMetCount { get; set; }
    public bool HasCompletedDailiesOnce { get; set; }
    public int LastTierDeal { get; set; }
    public DateTime TimeSinceInviteDisplayed { get; set; }
    public int NumSessionsSinceInviteDisplayed { get; set; }
    public int SelectedCampaign { get; set; }
    public LadderData.LadderMissionType SelectedMissionType { get; set; }
    public bool GarageTiltEnabled { get; set; }
    public DateTime DealStartTime { get; set; }
    public int NumIncomingChallenges { get; set; }
    public int NumFinishedChallenges { get; set; }
    public int TotalNumChallenges { get; set; }
    public int NumChallengesPlayed { get; set; }
    public int NumChallengesWon { get; set; }
    public int NumChallengesLost { get; set; }
    public bool HasChallengeNotifications { get; set; }
    public bool HasUnlimitedSupplies { get; set; }
    public bool AcceptedChallengeMode { get; set; }
    public int NumberOfFriendsInvitedToday { get; set; }
    public int NumberOfFBFriendsInvitedToday { get; set; }
    public int NumberOfTweetFriendsInvitedToday { get; set; }
    public int NumberOfMailFriendsInvitedToday { get; set; }
    public int NumberOfSMSFriendsInvitedToday { get; set; }
    public DateTime LastDateRecorded { get; set; }
    public int TotalInAppPurchases { get; set; }
    public DateTime TimeOfLastInAppPurchase { get; set; }
    public int BattlesSinceLastIAP { get; set; }
    public bool AttemptedCampaignInFlow { get; set; }
    public DateTime LastDailyComplete { get; set; }
    public int DailyStreak { get; set; }
    public List<string> PurchasedItemList { get; set; }
    public List<WaitingForDeliveryItem> WaitingList { get; set; }
    public List<UpgradeEntry> Upgrades { get; set; }
    public List<CamoEntry> Camos { get; set; }
    public List<LadderEntry> LadderProgress { get; set; }
    public List<LadderEntry> DailyTimes { get; set; }
    public List<LadderEntry> DailyWins { get; set; }
    public List<LadderEntry> DailyCompleteShown { get; set; }
    public List<LadderEntry> LossCounts { get; set; }

    #endregion

    /// <summary>
    /// [XmlIgnore] keeps these derived views out of the xml and out of the copy loop in
    /// LoadProfile. ToArray returns a new array, so changing it leaves PurchasedItemList as it was.
    /// </summary>
    [XmlIgnore]
    public string[] PurchasedItems { get { return PurchasedItemList.ToArray(); } }

    [XmlIgnore]
    public WaitingForDeliveryItem[] WaitingForDeliveryItems { get { return WaitingList.ToArray(); } }

    /// <summary>
    /// Daily missions to play each day: one per daily ladder, as finishing one closes the ladder until tomorrow.
    /// </summary>
    [XmlIgnore]
    public int DailyAssignmentsPerDay { get { return 1; } }

    /// <summary>
    /// Resolves CurrentTankID to a PlayerTank and caches it, looking it up again only when the
    /// cached tank's ID no longer matches.
    /// </summary>
    [XmlIgnore]
    public PlayerTank CurrentTank
    {
        get
        {
            if (string.IsNullOrEmpty(CurrentTankID))
            {
                return null;
            }
            // The lookup needs TankManager.Instance; without it the cached value is returned,
            // which stays null until a lookup or SetCurrentTank(PlayerTank) fills it.
            if ((m_currentTank == null || m_currentTank.ID != CurrentTankID) && TankManager.Instance != null)
            {
                m_currentTank = TankManager.Instance.GetTankForID(CurrentTankID);
            }
            return m_currentTank;
        }
    }

    [XmlIgnore]
    public PlayerTank SelectedArmsDealerTank
    {
        get
        {
            if (string.IsNullOrEmpty(SelectedArmsDealerTankID))
            {
                return null;
            }
            // Same cache-and-refresh rule as CurrentTank. The setter replaces only the cache and
            // leaves SelectedArmsDealerTankID unchanged.
            if ((m_selectedArmsDealerTank == null || m_selectedArmsDealerTank.ID != SelectedArmsDealerTankID) && TankManager.Instance != null)
            {
                m_selectedArmsDealerTank = TankManager.Instance.GetTankForID(SelectedArmsDealerTankID);
            }
            return m_selectedArmsDealerTank;
        }
        set { m_selectedArmsDealerTank = value; }
    }

    #region Saving

    /// <summary>
    /// Marks the profile as changed without writing it; SaveIfFlagged does the write later.
    /// </summary>
    public void FlagForSave()
    {
        m_saveFlagged = true;
    }

    public void SaveIfFlagged()
    {
        if (m_saveFlagged)
        {
            SaveProfile();
        }
    }

    /// <summary>
    /// The flag is cleared first, so a save request made during the write is not lost: it flags
    /// again for the next SaveIfFlagged.
    /// </summary>
    public void SaveProfile()
    {
        m_saveFlagged = false;
        // Camos is rebuilt from the m_camos cache, so edits made to the objects returned by
        // GetCamoCustomization reach the xml. Camos entries of tanks not in the cache are not
        // written.
        Camos.Clear();
        foreach (KeyValuePair<string, CamoDefinition> camo in m_camos)
        {
            Camos.Add(new CamoEntry { TankID = camo.Key, Camo = camo.Value.CamoIndex, Swatch = camo.Value.SwatchIndex, ColorOrder = camo.Value.ColorOrderIndex });
        }
        StringWriter writer = new StringWriter();
        // XmlSerializer writes every public read/write property that is not [XmlIgnore], along
        // with the public fields of the nested entry classes.
        new XmlSerializer(typeof(PlayerProfile)).Serialize(writer, this);
        SDDPrefs.SetString(c_saveKey, writer.ToString());
    }

    /// <summary>
    /// Reads the saved profile over the current values; without a save the current values stay.
    /// </summary>
    public void LoadProfile()
    {
        if (!SaveGameExists())
        {
            return;
        }
        // Deserializing into a separate instance and copying the values over keeps the live
        // instance that other code already refers to.
        PlayerProfile loaded = (PlayerProfile)new XmlSerializer(typeof(PlayerProfile)).Deserialize(new StringReader(SDDPrefs.GetString(c_saveKey, string.Empty)));
        foreach (PropertyInfo property in typeof(PlayerProfile).GetProperties(BindingFlags.Public | BindingFlags.Instance))
        {
            // Copies only the properties that XmlSerializer also saved: readable, with a public
            // setter, and not [XmlIgnore]. This leaves out CurrentTank and the derived arrays.
            if (property.CanRead && property.GetSetMethod() != null && !property.IsDefined(typeof(XmlIgnoreAttribute), false))
            {
                property.SetValue(this, property.GetValue(loaded, null), null);
            }
        }
        // Dropping the caches makes the next GetCamoCustomization, CurrentTank or
        // SelectedArmsDealerTank read the loaded IDs and Camos entries instead of pre-load
        // objects.
        m_camos.Clear();
        m_currentTank = null;
        m_selectedArmsDealerTank = null;
    }

    #endregion

    #region Tanks and upgrades

    public void SetCurrentTank(string tankID)
    {
        CurrentTankID = tankID;
        m_currentTank = null;
        FlagForSave();
    }

    /// <summary>
    /// Fills the cache with the given object, so CurrentTank returns it without a TankManager
    /// lookup.
    /// </summary>
    public void SetCurrentTank(PlayerTank tank)
    {
        CurrentTankID = tank.ID;
        m_currentTank = tank;
        FlagForSave();
    }

    /// <summary>
    /// An unlocked tank is not bought yet. A tank already owned is not added, so UnlockedTanks and
    /// OwnedTanks stay separate.
    /// </summary>
    public void UnlockTank(string tankID)
    {
        if (!UnlockedTanks.Contains(tankID) && !OwnedTanks.Contains(tankID))
        {
            UnlockedTanks.Add(tankID);
            FlagForSave();
        }
    }

    /// <summary>
    /// Moves the tank from unlocked to owned, which also works for a tank that was never unlocked.
    /// Adds no duplicate, and flags a save even when nothing changed.
    /// </summary>
    public void BuyTank(string tankID)
    {
        UnlockedTanks.Remove(tankID);
        if (!OwnedTanks.Contains(tankID))
        {
            OwnedTanks.Add(tankID);
        }
        FlagForSave();
    }

    /// <summary>
    /// An owned tank also counts as unlocked, because BuyTank removes it from UnlockedTanks.
    /// </summary>
    public bool IsTankUnlocked(string tankID)
    {
        return UnlockedTanks.Contains(tankID) || OwnedTanks.Contains(tankID);
    }

    public bool IsTankOwned(string tankID)
    {
        return OwnedTanks.Contains(tankID);
    }

    public void ClearUpgrades()
    {
        Upgrades.Clear();
    }

    /// <summary>
    /// Gives the tank one bought and one equipped slot per upgrade item, all at the default level -1.
    /// </summary>
    public void SetupUpgradesForTank(string tankID, int count)
    {
        // Reuses the tank's entry if there is one, but always replaces both arrays, so any bought
        // or equipped levels it had are reset to -1. Does not flag a save.
        UpgradeEntry entry = Upgrades.Find(u => u.TankID == tankID);
        if (entry == null)
        {
            entry = new UpgradeEntry { TankID = tankID };
            Upgrades.Add(entry);
        }
        entry.Bought = NewLevels(count);
        entry.Equipped = NewLevels(count);
    }

    public int GetBoughtUpgradeLevelForTank(string tankID, int upgradeIndex)
    {
        UpgradeEntry entry = Upgrades.Find(u => u.TankID == tankID);
        // Returns -1, the unbought level, both for a tank with no entry and for a slot past the
        // end of the array. Example: with Bought of length 3, slot 5 gives -1.
        return entry != null && upgradeIndex < entry.Bought.Length ? entry.Bought[upgradeIndex] : -1;
    }

    public void SetBoughtUpgradeLevelForTank(string tankID, int upgradeIndex, int upgradeLevel)
    {
        GetUpgradeEntry(tankID, upgradeIndex).Bought[upgradeIndex] = upgradeLevel;
        FlagForSave();
    }

    public int GetUpgradeLevelForTank(string tankID, int upgradeIndex)
    {
        UpgradeEntry entry = Upgrades.Find(u => u.TankID == tankID);
        return entry != null && upgradeIndex < entry.Equipped.Length ? entry.Equipped[upgradeIndex] : -1;
    }

    public void SetUpgradeLevelForTank(string tankID, int upgradeIndex, int upgradeLevel)
    {
        GetUpgradeEntry(tankID, upgradeIndex).Equipped[upgradeIndex] = upgradeLevel;
        FlagForSave();
    }

    /// <summary>
    /// Find-or-create for the setters. It makes an empty entry for a new tank and grows both arrays
    /// so that upgradeIndex fits.
    /// </summary>
    private UpgradeEntry GetUpgradeEntry(string tankID, int upgradeIndex)
    {
        UpgradeEntry entry = Upgrades.Find(u => u.TankID == tankID);
        if (entry == null)
        {
            entry = new UpgradeEntry { TankID = tankID, Bought = NewLevels(0), Equipped = NewLevels(0) };
            Upgrades.Add(entry);
        }
        // Only Bought's length is checked, which relies on Equipped always having the same length.
        // Example: length 2 and index 4 give new arrays of 5, [b0, b1, -1, -1, -1], with the old
        // levels kept at the front.
        if (upgradeIndex >= entry.Bought.Length)
        {
            int[] bought = NewLevels(upgradeIndex + 1);
            int[] equipped = NewLevels(upgradeIndex + 1);
            entry.Bought.CopyTo(bought, 0);
            entry.Equipped.CopyTo(equipped, 0);
            entry.Bought = bought;
            entry.Equipped = equipped;
        }
        return entry;
    }

    /// <summary>
    /// Every slot starts at -1, the same value the getters return for a missing slot.
    /// </summary>
    private static int[] NewLevels(int count)
    {
        int[] levels = new int[count];
        for (int i = 0; i < count; ++i)
        {
            levels[i] = -1;
        }
        return levels;
    }

    /// <summary>
    /// The tank's paint; a tank never painted starts with its default camo, swatch and colour order.
    /// </summary>
    public CamoDefinition GetCamoCustomization(string tankID)
    {
        CamoDefinition camo;
        // The first read for a tank builds its definition and caches it. Later reads return the
        // same object, so changes to it last until LoadProfile clears the cache.
        if (!m_camos.TryGetValue(tankID, out camo))
        {
            camo = new CamoDefinition();
            CamoEntry saved = Camos.Find(c => c.TankID == tankID);
            Tank tank = TankManager.Instance != null ? TankManager.Instance.GetAnyTankForID(tankID) : null;
            // A saved Camos entry comes before the tank's defaults. With neither, the new
            // CamoDefinition keeps its own initial values.
            if (saved != null)
            {
                camo.CamoIndex = saved.Camo;
                camo.SwatchIndex = saved.Swatch;
                camo.ColorOrderIndex = saved.ColorOrder;
            }
            else if (tank != null)
            {
                camo.CamoIndex = tank.DefaultCamo;
                camo.SwatchIndex = tank.DefaultSwatch;
                camo.ColorOrderIndex = tank.DefaultSwatchOrder;
            }
            m_camos.Add(tankID, camo);
        }
        return camo;
    }

    #endregion

    #region Purchases and deliveries

    /// <summary>
    /// Keeps PurchasedItemList free of duplicates; a save is flagged even when the item was already
    /// there.
    /// </summary>
    public void AddPurchasedItem(string itemID)
    {
        if (!PurchasedItemList.Contains(itemID))
        {
            PurchasedItemList.Add(itemID);
        }
        FlagForSave();
    }

    public void ClearPurchasedItems()
    {
        PurchasedItemList.Clear();
    }

    /// <summary>
    /// Does not check for duplicates; FindWaitingForDeliveryItem returns the first match when an ID
    /// is listed twice.
    /// </summary>
    public void AddWaitingForDeliveryItem(string itemID, DateTime purchasedTime, int deliveryTime)
    {
        WaitingList.Add(new WaitingForDeliveryItem { ItemID = itemID, PurchasedTime = purchasedTime, DeliveryTime = deliveryTime });
        FlagForSave();
    }

    public bool IsWaitingForDelivery(string itemID)
    {
        return FindWaitingForDeliveryItem(itemID) != null;
    }

    public WaitingForDeliveryItem FindWaitingForDeliveryItem(string itemID)
    {
        return WaitingList.Find(w => w.ItemID == itemID);
    }

    /// <summary>
    /// Ends the item's wait, however much is left, and adds it to the purchased items.
    /// </summary>
    public void DeliverPurchasedItem(string itemID)
    {
        // RemoveAll also removes any duplicate waiting entries for the ID. An item that was not
        // waiting is still added as purchased.
        WaitingList.RemoveAll(w => w.ItemID == itemID);
        AddPurchasedItem(itemID);
    }

    public void ClearWaitingForDeliveryItems()
    {
        WaitingList.Clear();
    }

    public void BecomeVIP()
    {
        IsVIP = true;
        FlagForSave();
    }

    public void RevokeVIP()
    {
        IsVIP = false;
        FlagForSave();
    }

    #endregion

    #region Ladders and dailies

    public bool HasAttemptedCampaignInFlow()
    {
        return AttemptedCampaignInFlow;
    }

    public void SetAttemptedCampaignInFlow(bool value)
    {
        AttemptedCampaignInFlow = value;
        FlagForSave();
    }

    /// <summary>
    /// The index of the ladder's next mission, which is also the number of its missions done.
    /// </summary>
    public int CurrentMission(string ladderID)
    {
        // Returns 0 for a ladder with no entry, so a new ladder starts at its first mission.
        return GetValue(LadderProgress, ladderID);
    }

    public bool HasCompletedMission(string ladderID, int missionNumber)
    {
        // Example: with 3 missions done, missions 0 to 2 count as completed and mission 3 does
        // not.
        return missionNumber < CurrentMission(ladderID);
    }

    /// <summary>
    /// Records that missionsDone missions of the ladder are done; progress never goes back.
    /// </summary>
    public void SetMissionCompleted(string ladderID, int missionsDone)
    {
        // Progress only grows. With 5 done, a call with 3 leaves 5 in place, though a save is
        // still flagged.
        if (missionsDone > CurrentMission(ladderID))
        {
            GetEntry(LadderProgress, ladderID).Value = missionsDone;
        }
        FlagForSave();
    }

    /// <summary>
    /// Unlike SetMissionCompleted, this can set progress lower.
    /// </summary>
    public void DebugOverwriteCurrentLadderMission(string ladderID, int missionNumber)
    {
        GetEntry(LadderProgress, ladderID).Value = missionNumber;
        FlagForSave();
    }

    public void DebugResetAllLadders()
    {
        LadderProgress.Clear();
        FlagForSave();
    }

    /// <summary>
    /// Sets each ladder's progress to its mission count, which marks every mission as completed.
    /// </summary>
    public void UnlockAllLadders()
    {
        foreach (LadderData ladder in PersistentGameObject.Instance.LadderManager.Ladders)
        {
            GetEntry(LadderProgress, ladder.LadderID).Value = ladder.Missions.Count;
        }
        FlagForSave();
    }

    public void DebugSetAllDailiesComplete()
    {
        SetDailyProgress(0);
    }

    public void DebugSetAllDailiesToPenultimate()
    {
        SetDailyProgress(1);
    }

    private void SetDailyProgress(int missionsLeft)
    {
        foreach (LadderData ladder in PersistentGameObject.Instance.LadderManager.Ladders)
        {
            if (ladder.LadderType == LadderData.LadderMissionType.DailyAssignment)
            {
                // Example: a daily with 4 missions and missionsLeft 1 is set to 3 done. Mathf.Max
                // keeps a ladder with fewer missions than missionsLeft at 0.
                GetEntry(LadderProgress, ladder.LadderID).Value = Mathf.Max(0, ladder.Missions.Count - missionsLeft);
            }
        }
        FlagForSave();
    }

    /// <summary>
    /// Mathf.Max keeps the result at 0 when the stored progress is past the ladder's current
    /// mission count.
    /// </summary>
    public int NumRemainingMissionsInDaily(string ladderID)
    {
        LadderData ladder = PersistentGameObject.Instance.LadderManager.GetLadder(ladderID);
        return Mathf.Max(0, ladder.Missions.Count - CurrentMission(ladderID));
    }

    public bool IsDailyLadderAvailible(string ladderID)
    {
        // A ladder with no reopen time is available. SetDailyLadderTimeForNextDay stores the next
        // UTC midnight, so it opens again at that moment.
        LadderEntry entry = DailyTimes.Find(e => e.LadderID == ladderID);
        return entry == null || DateTime.UtcNow >= entry.Time;
    }

    /// <summary>
    /// Closes the daily ladder until tomorrow (UTC) and counts the day in the daily streak; a ladder
    /// played through starts again from its first mission.
    /// </summary>
    public void SetDailyLadderTimeForNextDay(string ladderID)
    {
        // The reopen time is the start of the next UTC day, not 24 hours after completion.
        DateTime today = DateTime.UtcNow.Date;
        GetEntry(DailyTimes, ladderID).Time = today.AddDays(1);

        // The streak is worked out before LastDailyComplete is overwritten, because it compares
        // against the previous completion date. A second completion on the same day leaves the
        // streak unchanged.
        if (LastDailyComplete.Date != today)
        {
            // Example: last completion yesterday with streak 2 gives 3; last completion two days
            // ago, or never (MinValue), gives 1.
            DailyStreak = LastDailyComplete.Date == today.AddDays(-1) ? DailyStreak + 1 : 1;
        }
        LastDailyComplete = DateTime.UtcNow;

        // The PersistentGameObject check comes first because NumRemainingMissionsInDaily needs its
        // LadderManager. Without it the ladder is closed but its progress is not reset.
        if (PersistentGameObject.Instance != null && NumRemainingMissionsInDaily(ladderID) == 0)
        {
            GetEntry(LadderProgress, ladderID).Value = 0;
            HasCompletedDailiesOnce = true;
        }
        FlagForSave();
    }

    /// <summary>
    /// Makes every daily ladder available again, and removes daily-ladder progress so each restarts
    /// at mission 0. Progress of other ladders is kept.
    /// </summary>
    public void DebugResetAllDailies()
    {
        DailyTimes.Clear();
        foreach (LadderData ladder in PersistentGameObject.Instance.LadderManager.Ladders)
        {
            if (ladder.LadderType == LadderData.LadderMissionType.DailyAssignment)
            {
                LadderProgress.RemoveAll(e => e.LadderID == ladder.LadderID);
            }
        }
        FlagForSave();
    }

    public void UnlockAllDailies()
    {
        DailyTimes.Clear();
        FlagForSave();
    }

    /// <summary>
    /// Same clear as UnlockAllDailies, but with no save flagged; it is written with the next save.
    /// </summary>
    public void ResetNextDailyResetTimes()
    {
        DailyTimes.Clear();
    }

    public void DebugResetDailyConsecutiveCount()
    {
        DailyStreak = 0;
        LastDailyComplete = DateTime.MinValue;
        FlagForSave();
    }

    public List<KeyValuePair<string, DateTime>> DebugDailyTimes()
    {
        return DailyTimes.ConvertAll(e => new KeyValuePair<string, DateTime>(e.LadderID, e.Time));
    }

    public List<KeyValuePair<string, int>> DebugLadderProgression()
    {
        return LadderProgress.ConvertAll(e => new KeyValuePair<string, int>(e.LadderID, e.Value));
    }

    public DateTime LastDailyCompleteDate()
    {
        return LastDailyComplete;
    }

    /// <summary>
    /// Days in a row with a daily done, up to today; a missed day ends the streak.
    /// </summary>
    public int ConsecutiveDailyCount()
    {
        // The stored streak counts only if the last completion was today or yesterday (UTC).
        // Example: last completion three days ago gives 0 whatever DailyStreak holds.
        return LastDailyComplete.Date >= DateTime.UtcNow.Date.AddDays(-1) ? DailyStreak : 0;
    }

    /// <summary>
    /// The daily reward grows with the streak counting today: once on the first day, twice on the
    /// second, three times from the third.
    /// </summary>
    public int ModifyDailyReward(int baseReward)
    {
        // If a daily was already done today, DailyStreak already counts today. Otherwise today
        // would extend a live streak by one, or start at 1. Example: streak 4 as of yesterday and
        // a base of 100 give min(5, 3) * 100 = 300.
        int streak = LastDailyComplete.Date == DateTime.UtcNow.Date ? DailyStreak : ConsecutiveDailyCount() + 1;
        return baseReward * Mathf.Min(streak, c_maxDailyStreakMultiplier);
    }

    /// <summary>
    /// Tomorrow's reward: the streak goes on only when a daily was done today.
    /// </summary>
    public int ModifyDailyRewardTomorrow(int baseReward)
    {
        // Example: done today with streak 1 gives 2, so a base of 50 pays 100 tomorrow. If nothing
        // was done today, tomorrow starts at 1.
        int streak = LastDailyComplete.Date == DateTime.UtcNow.Date ? DailyStreak + 1 : 1;
        return baseReward * Mathf.Min(streak, c_maxDailyStreakMultiplier);
    }

    public void AddDailyWon(string ladderID)
    {
        // GetEntry creates the entry with Value 0 when it is missing, so the first win stores 1.
        GetEntry(DailyWins, ladderID).Value++;
        FlagForSave();
    }

    public int GetDailyWonCount(string ladderID)
    {
        return GetValue(DailyWins, ladderID);
    }

    public void ResetDailyWinCounts()
    {
        DailyWins.Clear();
    }

    public void SetDailyCompleteShown(string ladderID, bool hasShown)
    {
        GetEntry(DailyCompleteShown, ladderID).Flag = hasShown;
        FlagForSave();
    }

    public bool HasShownDailyComplete(string ladderID)
    {
        LadderEntry entry = DailyCompleteShown.Find(e => e.LadderID == ladderID);
        return entry != null && entry.Flag;
    }

    public void ResetShownDailyComplete()
    {
        DailyCompleteShown.Clear();
    }

    public void AddLossCount(LadderData.LadderMissionType missionType)
    {
        // Loss counts are keyed by the enum's name in LadderID, so renaming an enum member
        // separates its saved count.
        GetEntry(LossCounts, missionType.ToString()).Value++;
        FlagForSave();
    }

    public int GetLossCount(LadderData.LadderMissionType missionType)
    {
        return GetValue(LossCounts, missionType.ToString());
    }

    public void ResetLossCounts()
    {
        LossCounts.Clear();
    }

    /// <summary>
    /// The unlocked tier only rises. Example: with tier 3 unlocked, finishing tier 1 keeps 3 and
    /// finishing tier 3 sets 4.
    /// </summary>
    public void UnlockNextTier(int currentTier)
    {
        if (currentTier + 1 > CurrentUnlockedTier)
        {
            CurrentUnlockedTier = currentTier + 1;
        }
        FlagForSave();
    }

    /// <summary>
    /// Find-or-create by id: the entry returned is always in the list, so changes to it are saved.
    /// </summary>
    private static LadderEntry GetEntry(List<LadderEntry> entries, string id)
    {
        LadderEntry entry = entries.Find(e => e.LadderID == id);
        if (entry == null)
        {
            entry = new LadderEntry { LadderID = id };
            entries.Add(entry);
        }
        return entry;
    }

    /// <summary>
    /// Read-only lookup that adds no entry, and returns 0 for an id that is not in the list.
    /// </summary>
    private static int GetValue(List<LadderEntry> entries, string id)
    {
        LadderEntry entry = entries.Find(e => e.LadderID == id);
        return entry != null ? entry.Value : 0;
    }

    #endregion
}
