/*
 * Drives whole battles through the shared player loop and checks what comes out of them: shot
 * quality from a timed tap or an AI roll, damage that lands some steps after the shot, the win and
 * loss states, and the player's turret lock. Each test builds a fresh scene with
 * BattleScene.Build. Most tests switch one side's firing off so that only the other side's shots
 * change health. They then advance the loop with RunUntil or with fixed step counts. The
 * constructor resets the loop and starts collecting logged exceptions, and NoExceptions at the end
 * of a test fails if any were logged.
 */
using System.Collections.Generic;
using Battle;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    /// <summary>
    /// Tests in one xUnit collection never run in parallel. These tests need that, because the
    /// player loop and BattleMechanic.MechanicType are static and shared.
    /// </summary>
    [Collection("PlayerLoop")]
    public class BattleTests
    {
        /// <summary>
        /// Filled by the log callback. Each test has its own list, since xUnit creates a new
        /// instance of the class for every test.
        /// </summary>
        readonly List<string> m_errors = new List<string>();

        public BattleTests()
        {
            PlayerLoop.Reset();
            // Only LogType.Exception entries are kept, each stored as its message and stack trace,
            // so logged errors and warnings do not fail a test.
            Application.RegisterLogCallback((c, st, t) => { if (t == LogType.Exception) m_errors.Add(c + "\n" + st); });
        }

        void NoExceptions()
        {
            // The failure message shows at most the first three exceptions. Min keeps GetRange
            // within the list when fewer than three were logged.
            Assert.True(m_errors.Count == 0, string.Join("\n----\n", m_errors.GetRange(0, System.Math.Min(3, m_errors.Count))));
        }

        [Fact]
        public void APlayerTurnReloadsAimsAndFiresAShotThatLowersTheEnemysHealth()
        {
            BattleScene s = BattleScene.Build();
            // With the enemy not firing, the enemy's health can only fall because of the player's
            // shot.
            s.Game.IsTargetFiringOff = true;
            DefaultMechanic player = (DefaultMechanic)s.PlayerUnit;

            Assert.True(BattleScene.RunUntil(() => player.State == TankState.Reloading));
            // The bar is below full while reloading, and the turn only reaches Aiming once it
            // reads exactly 1.
            Assert.True(player.ReloadBar.ReloadPosition < 1f);
            Assert.True(BattleScene.RunUntil(() => player.State == TankState.Aiming));
            Assert.Equal(1f, player.ReloadBar.ReloadPosition);

            // The cursor swings from the bar's end; the player taps as it crosses the centre.
            Assert.True(BattleScene.RunUntil(() => Mathf.Abs(player.AimBar.CursorPosition) < 0.1f));
            s.Tap();
            // The quality is fixed at the moment of the tap, but the enemy is still at 100 because
            // the shell has not landed yet.
            Assert.Equal(BattleConstants.ShotQuality.Perfect, player.LastShotDetails.Quality);
            Assert.Equal(100f, s.EnemyUnit.Health);

            PlayerLoop.Run(16);
            // Sixteen steps later the shell has hit. A perfect shot deals 10 scaled by 1.5, which
            // is 15, leaving 85. The 3 is the number of decimal places compared.
            Assert.Equal(100f - 1.5f * 10f, s.EnemyUnit.Health, 3);
            NoExceptions();
        }

        [Fact]
        public void AnAITurnRollsItsShotQualityFromTheTanksOddsAsThePlayersTankAltersThem()
        {
            // Half the enemy's perfect odds, doubled by the player's tank, make a sure perfect shot.
            BattleScene s = BattleScene.Build((player, enemy) =>
            {
                enemy.AIOddsForPerfect = 0.5f;
                player.AIShotChanceAffector_Perfect = 2f;
            });
            s.Game.IsPlayerFiringOff = true;
            DefaultMechanic enemyUnit = (DefaultMechanic)s.EnemyUnit;

            Assert.True(BattleScene.RunUntil(() => enemyUnit.State == TankState.Aiming));
            // The tank's odds are worked out by the time it aims: 0.5 times 2 is 1, so the roll
            // cannot miss perfect.
            Assert.Equal(1f, enemyUnit.AIShotOdds_Perfect);
            // WaitingForReset comes after the shot is fired, so LastShotDetails holds the rolled
            // result by then.
            Assert.True(BattleScene.RunUntil(() => enemyUnit.State == TankState.WaitingForReset));
            Assert.Equal(BattleConstants.ShotQuality.Perfect, enemyUnit.LastShotDetails.Quality);

            PlayerLoop.Run(16);
            Assert.Equal(100f - 1.5f * 10f, s.PlayerUnit.Health, 3);
            NoExceptions();
        }

        [Fact]
        public void TheGolfMechanicsThreeTapsSetPowerThenAccuracyForTheShotStrength()
        {
            // The mechanic type is static and is read when the scene is built, so it must be set
            // before Build.
            BattleMechanic.MechanicType = BattleMechanicType.Mechanic_C4;
            try
            {
                // Bars slowed to a quarter, for a player's thumb.
                BattleScene s = BattleScene.Build((player, enemy) => player.AimCursorSpeed = 0.25f);
                s.Game.IsTargetFiringOff = true;
                MechanicC4 golf = Assert.IsType<MechanicC4>(s.PlayerUnit);
                // The arrows' height is the test's reading of the bar, for the power phase and
                // then for the impact phase.
                Transform arrows = c4_mechanicUI.Instance.PowerBar.transform.Find("Arrows");

                Assert.True(BattleScene.RunUntil(() => golf.State == TankState.AwaitShot));
                s.Tap();
                // The first tap moves the tank from AwaitShot into Aiming and starts the power
                // climb.
                Assert.Equal(TankState.Aiming, golf.State);
                // Power: the arrow climbs the 100 high bar; the player stops it three quarters up.
                Assert.True(BattleScene.RunUntil(() => arrows.position.y >= 75f));
                s.Tap();
                // The arrow drops into the impact band (40..60), then sweeps it; the player stops it mid-band.
                Assert.True(BattleScene.RunUntil(() => golf.State == TankState.Firing));
                Assert.True(BattleScene.RunUntil(() => arrows.position.y >= 49f));
                s.Tap();

                Assert.Equal(BattleConstants.ShotQuality.Perfect, golf.LastShotDetails.Quality);
                // A power tap at about 75 of the 100 high bar gives a Value between 0.75 and 0.8.
                Assert.InRange(golf.LastShotDetails.Value, 0.75f, 0.8f);
                float strength = golf.GetShotStrength();
                // Strength is Value times 10 times 1.5. For example, a Value of 0.76 gives 11.4
                // and leaves the enemy at 88.6.
                Assert.Equal(golf.LastShotDetails.Value * 10f * 1.5f, strength, 3);
                PlayerLoop.Run(16);
                Assert.Equal(100f - strength, s.EnemyUnit.Health, 3);
            }
            finally
            {
                // This runs even if an assert throws, so the next test in the collection does not
                // inherit the C4 mechanic.
                BattleMechanic.MechanicType = BattleMechanicType.Mechanic_C7;
            }
        }

        [Fact]
        public void KillingTheOnlyTargetWinsTheBattle()
        {
            // Ten hit points is below the 15 that a perfect shot deals, so one shot kills the
            // enemy.
            BattleScene s = BattleScene.Build((p, e) => e.DefaultHitPoints = 10f);
            s.Game.IsTargetFiringOff = true;
            DefaultMechanic player = (DefaultMechanic)s.PlayerUnit;

            Assert.True(BattleScene.RunUntil(() => player.State == TankState.Aiming));
            Assert.True(BattleScene.RunUntil(() => Mathf.Abs(player.AimBar.CursorPosition) < 0.1f));
            s.Tap();

            // The shell has to land before the state leaves Combat, so this waits with a bound of
            // 30 rather than a fixed count.
            Assert.True(BattleScene.RunUntil(() => s.Game.State != BattleConstants.BattleState.Combat, 30));
            Assert.Equal(BattleConstants.BattleState.TargetDead, s.Game.State);
            // TargetDead turns into Victory only on the following frame, and the round is counted
            // by then.
            PlayerLoop.Frame();
            Assert.Equal(BattleConstants.BattleState.Victory, s.Game.State);
            Assert.Equal(1, s.Game.Statistics.RoundsWon);
            NoExceptions();
        }

        [Fact]
        public void LosingThePlayersTankLosesTheBattle()
        {
            // Every enemy shot is at least good (10 damage).
            BattleScene s = BattleScene.Build((player, enemy) => { player.DefaultHitPoints = 10f; enemy.AIOddsForGood = 1f; });
            // With the player not firing, the enemy's health must still read 100 at the end.
            s.Game.IsPlayerFiringOff = true;

            Assert.True(BattleScene.RunUntil(() => s.Game.State == BattleConstants.BattleState.PlayerDead));
            PlayerLoop.Frame();
            Assert.Equal(BattleConstants.BattleState.Defeat, s.Game.State);
            // Health can end below zero, because a 10-point tank takes at least 10 per hit.
            Assert.True(s.PlayerUnit.Health <= 0f);
            Assert.Equal(100f, s.EnemyUnit.Health);
            NoExceptions();
        }

        [Fact]
        public void ThePlayersTurretTurnsOntoTheEnemyAndLocksOn()
        {
            BattleScene s = BattleScene.Build();
            s.Game.IsTargetFiringOff = true;
            // With neither side firing, nothing ends the battle while the turret turns.
            s.Game.IsPlayerFiringOff = true;

            // The enemy spawns 45 degrees off the player's bow, outside the lock cone.
            PlayerLoop.Run(2);
            Assert.False(s.Game.IsTurretLockedOn);
            // The turret is given up to 300 steps to swing onto the enemy.
            Assert.True(BattleScene.RunUntil(() => s.Game.IsTurretLockedOn, 300));
            Transform turret = s.View.PlayerTankObject.Turret.Turret.transform;
            Vector3 toEnemy = s.View.EnemyTankObject.transform.position - turret.position;
            // Zeroing the height means the angle measures only the turn on the ground plane, not
            // the height difference between turret and tank.
            toEnemy.y = 0f;
            Assert.True(Vector3.Angle(turret.forward, toEnemy) < 30f);
            NoExceptions();
        }
    }
}
