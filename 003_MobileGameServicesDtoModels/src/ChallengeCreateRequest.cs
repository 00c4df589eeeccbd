/*
 * Carries the settings for a new challenge: participant ids, the turn, scoring and sort modes from
 * ChallengeDTO, a turn count, duration and ranking category.
 */
using System;
using System.Collections.Generic;

namespace MobileGameServices.DtoModels
{
    [DTOSerializable]
    public class ChallengeCreateRequest
    {
        public List<int> Participants { get; set; }
        public ChallengeDTO.TurnMode ChallengeTurnMode { get; set; }
        public ChallengeDTO.ScoringMode ChallengeScoringMode { get; set; }
        public ChallengeDTO.ScoreSortingMode ScoreSortingMode { get; set; }
        public int NumberOfTurns { get; set; }
        /// <summary>
        /// Nullable, so a request can leave the duration unset.
        /// </summary>
        public TimeSpan? Duration { get; set; }
        public string RankingCategory { get; set; }
    }
}
