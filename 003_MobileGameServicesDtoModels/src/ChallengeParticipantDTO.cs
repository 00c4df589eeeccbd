/*
 * Holds one participant's side of a challenge: user, turns, running score, state, and final result
 * with rank, score and rank change.
 */
using System.Collections.Generic;

namespace MobileGameServices.DtoModels
{
    [DTOSerializable]
    public class ChallengeParticipantDTO
    {
        public LimitedUserDTO User { get; set; }
        public int UserId { get; set; }
        public List<ChallengeTurnDTO> Turns { get; set; }
        public long CurrentScore { get; set; }
        public ChallengeDTO.ParticipantState State { get; set; }
        /// <summary>
        /// Reuses ChallengeResultDTO's enum, so an unset value reads as Draw, its 0 member.
        /// </summary>
        public ChallengeResultDTO.ChallengeResult Result { get; set; }
        public int ResultRank { get; set; }
        public long ResultScore { get; set; }
        public PlayerRankChange RankChange { get; set; }
    }
}
