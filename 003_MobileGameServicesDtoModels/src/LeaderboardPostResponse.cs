/*
 * Answers a leaderboard post with the board's GCID, status and Facebook-update flags, and the
 * resulting entry.
 */
namespace MobileGameServices.DtoModels
{
    [DTOSerializable]
    public class LeaderboardPostResponse
    {
        public string LeaderboardGCID { get; set; }
        public bool Status { get; set; }
        public bool FacebookUpdated { get; set; }
        public LeaderboardRecordEntry Entry { get; set; }
    }
}
