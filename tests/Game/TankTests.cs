/*
 * These tests build a player tank with MakeTank and check its upgrade and tune-up stats. They also
 * check the TPI that TankManager computes from per-tier weights. Ladder progress is stored in
 * PersistentGameData after a campaign mission completes, and a daily ladder closes for a day and
 * builds a streak. Each test starts from GameWorld.Reset.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[Collection("GameData")]
public class TankTests
{
    /// <summary>
    /// A tank with two upgradeable parts of five levels; each level adds level+1 "damage" points,
    /// and the mapping turns a damage point into 2 shot strength.
    /// </summary>
    static PlayerTank MakeTank(string id, int tier)
    {
        Upgrade upgrade = ScriptableObject.CreateInstance<Upgrade>();
        for (int item = 0; item < 2; ++item)
        {
            UpgradeItem upgradeItem = new UpgradeItem();
            // Levels 0 to 4 give 1 to 5 damage points, and each level has a shop ID made of the
            // tank ID, "_up", the part and the level.
            for (int level = 0; level < 5; ++level)
            {
                UpgradeLevel upgradeLevel = new UpgradeLevel { ShopId = id + "_up" + item + level };
                upgradeLevel.SetProperty("damage", level + 1);
                upgradeItem.Levels.Add(upgradeLevel);
            }
            upgrade.Items.Add(upgradeItem);
        }
        UpgradeMapping mapping = ScriptableObject.CreateInstance<UpgradeMapping>();
        mapping.Mappings.Add(new UpgradeMapping.Mapping { Variable = UpgradeMapping.UpgradeVariable.Damage, PropertyID = "damage", ChangePerPoint = 2f });

        PlayerTank tank = ScriptableObject.CreateInstance<PlayerTank>();
        tank.name = id;
        tank.ID = id;
        tank.Tier = tier;
        // Base stats are 10 strength and 100 health; the expected figures in the tests start from
        // these.
        tank.DefaultShotStrength = 10f;
        tank.DefaultHitPoints = 100f;
        tank.MetaData = ScriptableObject.CreateInstance<TankMetaData>();
        tank.Upgrades = upgrade;
        tank.UpgradeMapping = mapping;
        return tank;
    }

    [Fact]
    public void UpgradesAndATuneUpRaiseTheTanksStats()
    {
        GameWorld.Reset();
        PlayerTank tank = (PlayerTank)MakeTank("tank_1", 0).Clone();

        // Part 0 at level 2 (3 points) and part 1 at level 0 (1 point): 8 more strength.
        tank.ApplyUpgrades(new[] { 2, 0 });
        // 10 plus 2 times the 4 damage points gives 18; health has no mapping and stays at 100.
        Assert.Equal(18f, tank.DefaultShotStrength, 3);
        Assert.Equal(100f, tank.DefaultHitPoints, 3);

        tank.ApplyTuneUp();
        // The tune-up multiplies by 1.1: 18 becomes 19.8 and 100 becomes 110.
        Assert.Equal(19.8f, tank.DefaultShotStrength, 3);
        Assert.Equal(110f, tank.DefaultHitPoints, 3);
    }

    [Fact]
    public void TpiFollowsTheUpgradeLevelsAndTuneUp()
    {
        GameWorld.Reset();
        PlayerTank tank = MakeTank("tank_1", 1);
        GameObject go = new GameObject("TankManager");
        // The object stays inactive while private fields are set; Unity defers Awake on an
        // inactive object until SetActive(true), so the manager starts with these lists.
        go.SetActive(false);
        TankManager manager = go.AddComponent<TankManager>();
        GameWorld.Set(manager, "m_tanks", new List<PlayerTank> { tank });
        GameWorld.Set(manager, "m_allTanks", new List<Tank> { tank });
        GameWorld.Set(manager, "m_tankInfo", new List<TankMetaData>());
        // A single weight row for tier 1, which matches the tank's tier: strength times 10 plus
        // health times 1.
        GameWorld.Set(manager, "m_tpiData", new[]
        {
            new TPIData { TankTier = 1, DamageWeight = 10f, HealthWeight = 1f, ReloadWeight = 0f, AimWeight = 0f }
        });
        go.SetActive(true);

        // 10 strength * 10 + 100 health.
        Assert.Equal(200, manager.GetTankTPI(tank, new[] { -1, -1 }, false));
        // 3 more damage points: 16 strength.
        Assert.Equal(260, manager.GetTankTPI(tank, new[] { 1, 0 }, false));
        // Tune-up: 17.6 * 10 + 110.
        Assert.Equal(286, manager.GetTankTPI(tank, new[] { 1, 0 }, true));
        // The tank's TPI property holds the last figure, which includes the tune-up.
        Assert.Equal(286, tank.TPI);
    }

    [Fact]
    public void LadderMissionGivesItsBattleSettingsAndCompletesTheCampaign()
    {
        GameWorld.Reset();
        PlayerTank tank = MakeTank("tank_1", 0);
        EnemyTank enemy = ScriptableObject.CreateInstance<EnemyTank>();
        LadderData ladder = ScriptableObject.CreateInstance<LadderData>();
        ladder.LadderID = "campaign_0";
        ladder.LadderType = LadderData.LadderMissionType.Campaign;
        // Two missions with cash rewards of 100 and 200, so mission index 1 is expected to report
        // 200.
        for (int i = 0; i < 2; ++i)
        {
            LadderMissionData mission = new LadderMissionData();
            mission.TargetsGroup1.Add(enemy);
            mission.CashReward = 100 * (i + 1);
            ladder.Missions.Add(mission);
        }
        GameWorld.Ladders.Ladders.Add(ladder);
        GameWorld.Data.SetCurrentTank(tank);
        MissionSettings missionSettings = new GameObject("MissionSettings").AddComponent<MissionSettings>();

        BattleSettings settings = ladder.Missions[1].GetBattleSettings("campaign_0", 1);
        missionSettings.CurrentBattleSettings = settings;
        PlayerTank playerTank = null;
        EnemyTank enemyTank = null;
        // The mission's player tank is the current tank, and the enemy is the one in
        // TargetsGroup1.
        missionSettings.GetTanksForMission(settings, ref playerTank, ref enemyTank);

        Assert.Same(tank, playerTank);
        Assert.Same(enemy, enemyTank);
        Assert.Equal(200, settings.m_cashReward);
        Assert.Equal(LadderData.LadderMissionType.Campaign, settings.LadderType);

        // Completing mission 1 moves the ladder to mission 2 and records mission 1 as done. The
        // unlocked tier becomes 1, which marks the end of this two-mission campaign.
        settings.SetMissionComplete();
        Assert.Equal(2, GameWorld.Data.GetCurrentMissionForLadder("campaign_0"));
        Assert.True(GameWorld.Data.HasCompletedMissionForLadder("campaign_0", 1));
        Assert.Equal(1, GameWorld.Data.CurrentUnlockedTier);
        UnityEngine.Object.Destroy(missionSettings.gameObject);
    }

    [Fact]
    public void DailyLadderClosesUntilTomorrowAndBuildsAStreak()
    {
        GameWorld.Reset();
        LadderData ladder = ScriptableObject.CreateInstance<LadderData>();
        ladder.LadderID = "daily_0";
        ladder.LadderType = LadderData.LadderMissionType.DailyAssignment;
        ladder.Missions.Add(new LadderMissionData());
        GameWorld.Ladders.Ladders.Add(ladder);
        PersistentGameData data = GameWorld.Data;

        // Before anything is played the daily ladder is free, and the reward of 100 is unchanged.
        Assert.True(data.IsDailyChallengeFree("daily_0"));
        Assert.Equal(100, data.ModifyDailyReward(100));
        data.SetMissionComplete("daily_0", 1);
        data.SetDailyChallengeForTomorrow("daily_0");

        Assert.False(data.IsDailyChallengeFree("daily_0"));
        // One completed day gives a streak of 1, and tomorrow's reward of 100 doubles to 200.
        Assert.Equal(1, data.ConsecutiveDailyCount());
        Assert.Equal(200, data.ModifyDailyRewardTomorrow(100));
        // Played through, the daily ladder starts again tomorrow.
        Assert.Equal(0, data.GetCurrentMissionForLadder("daily_0"));
    }
}
