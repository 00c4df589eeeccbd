/*
 * Init copies the saved unlocked IDs onto the serialized achievements. After that, Update runs
 * CheckAchievements whenever the persistent data is dirty. Each check reads one counter per
 * category through GetCategoryValue, stores the clamped progress and completes an achievement once
 * its target is met. Completing adds the ID to the saved list and flags the profile for saving, so
 * the saved list is the lasting record and IsUnlocked mirrors it.
 */
using System.Collections.Generic;
using UnityEngine;
using Armourgeddon.Achievements;

/// <summary>
/// Keeps the achievements: checks their counts against the player's totals whenever the game
/// data changes and records the ones reached in the profile's unlocked ids.
/// </summary>
public class AchievementManager : MonoBehaviour
{
    [SerializeField] private List<Achievement> m_achievements = new List<Achievement>();

    /// <summary>
    /// Only the first instance to wake takes this slot; later ones leave it alone. OnDestroy clears
    /// it only when the instance being destroyed holds it.
    /// </summary>
    private static AchievementManager ms_instance;

    public static AchievementManager Instance { get { return ms_instance; } }

    void Awake()
    {
        if (ms_instance == null)
        {
            ms_instance = this;
        }
    }

    void OnDestroy()
    {
        if (ms_instance == this)
        {
            ms_instance = null;
        }
    }

    void Update()
    {
        // The check repeats on every frame IsDirty stays true, because nothing in this class
        // resets the flag.
        if (PersistentGameData.Instance != null && PersistentGameData.Instance.IsDirty)
        {
            CheckAchievements();
        }
    }

    public Achievement[] GetAchievements()
    {
        // Callers get a new array, so they cannot change the list. The Achievement objects in it
        // are still the shared ones.
        return m_achievements.ToArray();
    }

    /// <summary>
    /// Takes the unlocked state from the saved profile and checks the counts.
    /// </summary>
    public void Init()
    {
        List<string> unlocked = PersistentGameData.Instance.UnlockedAchievementIds;
        foreach (Achievement achievement in m_achievements)
        {
            // The flag is set both ways, so an achievement missing from the saved list is
            // re-locked. The check that follows unlocks any whose counter already meets its
            // target.
            achievement.IsUnlocked = unlocked.Contains(achievement.Id);
        }
        CheckAchievements();
    }

    /// <summary>
    /// Clears only the in-memory state; the saved ID list is not touched.
    /// </summary>
    public void Reset()
    {
        foreach (Achievement achievement in m_achievements)
        {
            achievement.IsUnlocked = false;
            achievement.PrevProgress = 0f;
        }
    }

    public void CompleteAchievement(string id)
    {
        List<string> unlocked = PersistentGameData.Instance.UnlockedAchievementIds;
        // An ID is added to the saved list once, and a save is flagged only when it is new. An ID
        // with no matching achievement is still saved.
        if (!unlocked.Contains(id))
        {
            unlocked.Add(id);
            PlayerProfile.Instance.FlagForSave();
        }
        Achievement achievement = m_achievements.Find(a => a.Id == id);
        if (achievement != null)
        {
            achievement.IsUnlocked = true;
            achievement.PrevProgress = 1f;
        }
    }

    public void CheckAchievements()
    {
        foreach (Achievement achievement in m_achievements)
        {
            // Unlocked achievements keep their progress, and None-category ones are never checked.
            if (achievement.IsUnlocked || achievement.Category == AchievementCategory.None)
            {
                continue;
            }
            int value = GetCategoryValue(achievement.Category);
            // For a value of 3 and a target of 10, progress is 0.3; for 15 against 10 it is
            // clamped to 1. A target of 0 divides by 1 rather than 0, and 0 >= 0 then completes it
            // at once.
            achievement.PrevProgress = Mathf.Clamp01((float)value / Mathf.Max(1, achievement.Target));
            if (value >= achievement.Target)
            {
                CompleteAchievement(achievement.Id);
            }
        }
    }

    /// <summary>
    /// Maps each category to one persistent counter, read fresh on every check.
    /// </summary>
    private static int GetCategoryValue(AchievementCategory category)
    {
        PersistentGameData data = PersistentGameData.Instance;
        switch (category)
        {
            case AchievementCategory.NumberOfKills: return data.TotalNumberOfTanksKilled;
            case AchievementCategory.CashSpent: return data.CashSpent;
            case AchievementCategory.GoldSpent: return data.GoldSpent;
            case AchievementCategory.CashEarned: return data.CashEarned;
            case AchievementCategory.GoldEarned: return data.GoldEarned;
            case AchievementCategory.PlayerLevel: return data.PlayerLevel;
            case AchievementCategory.MissionProgression: return data.CurrentUnlockedTier;
            case AchievementCategory.NumberOfEngagementsCompleted: return data.TotalEngagementsCompleted;
            case AchievementCategory.NumberOfPerfectOneShotKill: return data.TotalNumberOfSinglePerfectShotKill;
            case AchievementCategory.NumberOfConsecutivePerfectShotsPerBattle: return data.TotalConsectutivePerfectShotsPerBattle;
            case AchievementCategory.DamageDealtPerShot: return data.DamageDealtPerShot;
            case AchievementCategory.TotalDamgeDealt: return data.TotalDamgeDealt;
            case AchievementCategory.ConsecutiveWins: return data.TotalConsecutiveWins;
            case AchievementCategory.TuneUpPurchased: return data.TotalTuneUps();
            case AchievementCategory.TotalCamosPurchased: return data.TotalCamosPurchased;
            case AchievementCategory.TotalMaxedOutTankCamoPurchased: return data.TotalMaxedOutTankCamoPurchased;
            case AchievementCategory.TotalSwatchesPurchase: return data.TotalSwatchesPurchased;
            case AchievementCategory.TotalMaxedOutTankSwatchPurchased: return data.TotalMaxedOutSwatchPurchased;
            case AchievementCategory.TotalTanksPurchased: return data.TotalTanksPurchased;
            case AchievementCategory.TotalUpgradesPurchased: return data.TotalUpgradesPurchased;
            case AchievementCategory.TotalMaxedOutUpgradePurchased: return data.TotalMaxedOutUpgradePurchased;
            case AchievementCategory.TotalMaxedOutTankUpgradePurchased: return data.TotalMaxedOutTankUpgradePurchased;
            case AchievementCategory.TotalMaxedOutTankUpgradeCamoSwatchPurchased: return data.TotalMaxedOutTankUpgradeCamoSwatchPurchased;
            case AchievementCategory.TotalHurriedDeliveries: return data.TotalHurriedDeliveries;
            case AchievementCategory.MaxAllTankTierPurchased: return data.MaxAllTankTierPurchased;
            case AchievementCategory.TotalPhotosOfTankShared: return data.TotalPhotosOfTankShared;
            case AchievementCategory.TotalFriendInvites: return data.TotalFriendsInvited;
            // VIP counts as 1 or 0, so a target of 1 unlocks once the player is VIP.
            case AchievementCategory.VIPStatus: return data.IsVIP ? 1 : 0;
            case AchievementCategory.TotalUpgradesHurried: return data.TotalUpgradeHurriedDeliveries;
            // Unknown categories read 0, so they complete only when the target is 0 or less.
            default: return 0;
        }
    }
}
