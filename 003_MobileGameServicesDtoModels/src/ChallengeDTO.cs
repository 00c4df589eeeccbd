/*
 * Describes a whole challenge: its creator, participants and their turns, the chosen turn, scoring
 * and sort modes, current state, result, expiry and timestamps. It declares the mode and state
 * enums that ChallengeCreateRequest and ChallengeParticipantDTO reuse.
 */
using System;
using System.Collections.Generic;

namespace MobileGameServices.DtoModels
{
    [DTOSerializable]
    public class ChallengeDTO
    {
        public enum TurnMode { IGoYouGo, WeGo, AllGo }
        public enum ScoringMode { Total, BestOf, Average }
        /// <summary>
        /// Descending is 0 here, while Leaderboard.SortOrder puts Ascending at 0, so the two enums
        /// do not share integer values.
        /// </summary>
        public enum ScoreSortingMode { Descending, Ascending }
        public enum ParticipantState { WaitingForOponents, WaitingForTurn, Finished, ResultsAcknowledged }

        public long Id { get; set; }
        public LimitedUserDTO Creator { get; set; }
        public int CreatorId { get; set; }
        public List<ChallengeParticipantDTO> Participants { get; set; }
        public TurnMode ChallengeTurnMode { get; set; }
        public ScoringMode ChallengeScoringMode { get; set; }
        public ScoreSortingMode ChallengeScoreSortingMode { get; set; }
        public int NumberOfTurns { get; set; }
        public ParticipantState CurrentState { get; set; }
        public ChallengeResultDTO.ChallengeResult ResultState { get; set; }
        public DateTime? ExpiryDate { get; set; }
        public string RankingCategory { get; set; }
        public DateTime? UpdateTime { get; set; }
        public DateTime CreationTime { get; set; }
    }
}
