/*
 * Event payload naming the tank that fired, the tank that was hit and that shot's details; the
 * controller builds one per resolved shot for OnTankHit listeners.
 */
namespace Battle
{
    public class TankHit
    {
        public BattleMechanic FiringTankUnit { get; set; }
        public BattleMechanic HitTankUnit { get; set; }

        public BattleConstants.ShotDetails ShotDetails { get; set; }

        #region obsolete functions

        [System.Obsolete]
        public bool Hit { get; set; }

        [System.Obsolete]
        public bool Perfect { get; set; }

        [System.Obsolete]
        public float ShotQuality { get; set; }

        [System.Obsolete]
        public int ShotNumber { get; set; }

        #endregion
    }
}
