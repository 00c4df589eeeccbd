/*
 * Declares the SortOrder enum in a Leaderboard sub-namespace, plus a leaderboard description with
 * id, name, GCID and sort order.
 */
using System;

namespace MobileGameServices.DtoModels.Leaderboard
{
    public enum SortOrder { Ascending, Descending };
}

namespace MobileGameServices.DtoModels
{
    [DTOSerializable]
    public class LeaderboardDTO
    {
        public Guid LeaderboardID { get; set; }
        public string Name { get; set; }
        public string GCID { get; set; }
        public Leaderboard.SortOrder SortOrder { get; set; }
    }
}
