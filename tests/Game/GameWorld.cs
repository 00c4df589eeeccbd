/*
 * Helpers shared by the game tests: they read and write fields by name through reflection, make
 * shop items and reset the world. The first Reset creates or reuses the persistent singletons and
 * the level table and keeps them in static fields. Every Reset, including the first, resets the
 * profile, clears the ladders and restocks the shop.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests in this collection run one at a time, because they share the static fields below.
/// </summary>
[CollectionDefinition("GameData", DisableParallelization = true)]
public class GameDataCollection { }

/// <summary>
/// Builds the persistent objects of the front end as the scene holds them, with their serialized
/// fields set as Unity's loader would, and gives each test a fresh profile and shop.
/// </summary>
public static class GameWorld
{
    public static PersistentGameData Data;
    public static PersistentGameObject Persistent;
    public static LadderManager Ladders;

    public static void Set(object target, string field, object value)
    {
        // The loop walks up the base types because GetField does not return private fields
        // declared on a base class.
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            if (f != null) { f.SetValue(target, value); return; }
        }
        // A field name that no type in the chain declares throws at once, with that name as the
        // message.
        throw new ArgumentException(field);
    }

    public static T Get<T>(object target, string field)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            if (f != null) return (T)f.GetValue(target);
        }
        throw new ArgumentException(field);
    }

    public static ShopItem Item(string id, ShopItem.ShopItemType type, int cash, int gold, int deliverySeconds = 0)
    {
        // Every item is delivered in 60-second intervals at 2 gold per interval, so 600 s takes 10
        // intervals and costs 20 gold.
        return new ShopItem { ItemID = id, ItemType = type, CashAmount = cash, GoldAmount = gold, DeliveryTimeInSeconds = deliverySeconds, DeliveryIntervalInSeconds = 60, GoldDeliveryCostPerInterval = 2 };
    }

    /// <summary>
    /// A fresh player (level 1, no money, nothing bought) and a shop selling the given items.
    /// </summary>
    public static void Reset(params ShopItem[] items)
    {
        // Data is null only on the first call; later calls reuse the objects made here.
        if (Data == null)
        {
            Persistent = PersistentGameObject.Instance;
            if (Persistent == null)
            {
                Persistent = new GameObject("PersistentGameObject").AddComponent<PersistentGameObject>();
            }
            // Only the singletons that are missing are added.
            if (GameCenter.Instance == null) Persistent.gameObject.AddComponent<GameCenter>();
            if (AchievementManager.Instance == null) Persistent.gameObject.AddComponent<AchievementManager>();
            if (LocalNotificationScheduler.Instance == null) Persistent.gameObject.AddComponent<LocalNotificationScheduler>();
            Ladders = Persistent.LadderManager;
            if (Ladders == null)
            {
                Ladders = Persistent.gameObject.AddComponent<LadderManager>();
                // The empty list is needed because every Reset clears Ladders.Ladders below.
                Set(Ladders, "m_ladders", new List<LadderData>());
                Set(Persistent, "m_ladderManager", Ladders);
            }

            PlayerLevelData levels = ScriptableObject.CreateInstance<PlayerLevelData>();
            // The thresholds 0, 100, 250 and 500 map to levels 1 to 4; 260 XP falls in level 3.
            levels.PlayerLevels = new[]
            {
                new PlayerLevelData.PlayerLevel { XpThreshold = 0, Level = 1, LevelNameId = "id_rank_1", LevelInsigniaName = "rank_1" },
                new PlayerLevelData.PlayerLevel { XpThreshold = 100, Level = 2, LevelNameId = "id_rank_2", LevelInsigniaName = "rank_2" },
                new PlayerLevelData.PlayerLevel { XpThreshold = 250, Level = 3 },
                new PlayerLevelData.PlayerLevel { XpThreshold = 500, Level = 4 },
            };
            Data = PersistentGameData.Instance != null ? PersistentGameData.Instance : new GameObject("PersistentGameData").AddComponent<PersistentGameData>();
            Set(Data, "m_playerLevelData", levels);
        }

        // Public read/write properties are copied from a new profile onto the existing instance,
        // so PlayerProfile.Instance keeps the same object; fields without a public setter are left
        // as they were.
        PlayerProfile fresh = new PlayerProfile();
        foreach (PropertyInfo p in typeof(PlayerProfile).GetProperties(BindingFlags.Public | BindingFlags.Instance))
        {
            if (p.CanRead && p.GetSetMethod() != null)
            {
                p.SetValue(PlayerProfile.Instance, p.GetValue(fresh));
            }
        }
        Ladders.Ladders.Clear();
        Shop shop = Persistent.Shop;
        shop.Items.Clear();
        shop.Items.AddRange(items);
        // Init runs only after the new items are in place.
        shop.Init();
    }
}
