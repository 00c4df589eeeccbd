/*
 * Pairs a leaderboard entry with a full UserDTO.
 */
namespace MobileGameServices.DtoModels
{
    [DTOSerializable]
    public class LeaderboardRecord
    {
        public LeaderboardRecordEntry Entry { get; set; }
        public UserDTO User { get; set; }
    }
}
