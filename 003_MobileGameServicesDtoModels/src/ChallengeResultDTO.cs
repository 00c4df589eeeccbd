/*
 * Reports the outcome of one challenge, identified by ChallengeId, with its turns, the overall
 * result, the winning participants and a rank change.
 */
using System.Collections.Generic;

namespace MobileGameServices.DtoModels
{
    [DTOSerializable]
    public class ChallengeResultDTO
    {
        public enum ChallengeResult { Draw, Win, Lost, Forfit, InProgress }

        public long ChallengeId { get; set; }
        public List<ChallengeTurnDTO> Turns { get; set; }
        public ChallengeResult Result { get; set; }
        public List<ChallengeParticipantDTO> Winners { get; set; }
        public PlayerRankChange RankChange { get; set; }
    }
}
