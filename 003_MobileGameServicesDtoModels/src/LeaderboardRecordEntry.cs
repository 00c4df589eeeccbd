/*
 * Holds one leaderboard entry: leaderboard id, user id, integer value, rank, entry date and a
 * metadata string.
 */
using System;

namespace MobileGameServices.DtoModels
{
    [DTOSerializable]
    public class LeaderboardRecordEntry
    {
        public Guid LeaderboardId { get; set; }
        public int UserId { get; set; }
        public int Value { get; set; }
        public int Rank { get; set; }
        public DateTime DateEntered { get; set; }
        public string MetaData { get; set; }
    }
}
