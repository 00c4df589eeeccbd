/*
 * Returns one page of a leaderboard: its records, the board itself, and paging figures for page,
 * page count, total entries and on-page index.
 */
using System.Collections.Generic;

namespace MobileGameServices.DtoModels
{
    [DTOSerializable]
    public class LeaderboardViewDTO
    {
        public List<LeaderboardRecord> Entries { get; set; }
        public LeaderboardDTO Leaderboard { get; set; }
        public int Page { get; set; }
        public int PagesCount { get; set; }
        public int TotalEntriesCount { get; set; }
        public int OnPageIndex { get; set; }
    }
}
