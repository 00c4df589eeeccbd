/*
 * Shared battle enums and the per-shot record. BattleState lists the phases the battle controller
 * moves through, from lock-on through combat to the end of a round. ShotDetails carries a shot's
 * quality, value and resulting damage between the firing and hit logic.
 */
namespace Battle
{
    public class BattleConstants
    {
        public enum BattleState
        {
            Idle,
            PreLock,
            Locking,
            LockingResult,

            PreCombat,

            Combat,

            PlayerDead,
            TargetDead,
            Victory,
            Defeat,

            PostGame,
            SetupNextBattle
        }

        public enum CameraView
        {
            SightView,
            MainView
        }

        public enum ViewState
        {
            CutScene,
            Combat
        }

        public enum ShotQuality
        {
            Miss,
            Poor,
            Good,
            Perfect,
        }

        public class ShotDetails : System.ICloneable
        {
            public object Clone()
            {
                // Every property here is a value type, so MemberwiseClone gives a fully
                // independent copy.
                var newShotDetails = MemberwiseClone();
                return newShotDetails;
            }

            public bool ApplyChargeBonus { get; set; }

            public float ChargeBonus { get; set; }

            public float Value { get; set; }

            public ShotQuality Quality { get; set; }

            public float DamageDealt { get; set; }
            public float DamageNormalized { get; set; }
            public float ClampedDamageDealt { get; set; }

            public float AimBonus { get; set; }
        }
    }
}
