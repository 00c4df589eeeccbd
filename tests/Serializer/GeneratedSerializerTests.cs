/*
 * These tests check the text GeneratedSerializer writes for MobileGameServices DTOs. Each pair is
 * written as "name" : value. Enums appear by name, TimeSpan as days.hours:minutes:seconds,
 * DateTime as month/day/year with a 24-hour time, and unset references as null. Strings escape
 * quotes and backslashes. The constructor sets the invariant culture so numbers and dates do not
 * depend on the machine. A type without its own writer makes Serialize throw.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using MobileGameServices.DtoModels;
using MobileGameServices.Serializer;
using Xunit;

namespace Tests.Serializer
{
    public class GeneratedSerializerTests
    {
        public GeneratedSerializerTests()
        {
            // xUnit creates a new instance for each test, so each test's thread formats -1.5 with
            // a dot and dates in the invariant pattern.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        [Fact]
        public void WritesAChallengeCreateRequestAsTheRequestBody()
        {
            var request = new ChallengeCreateRequest
            {
                Participants = new List<int> { 7, 12 },
                ChallengeTurnMode = ChallengeDTO.TurnMode.WeGo,
                ChallengeScoringMode = ChallengeDTO.ScoringMode.BestOf,
                ScoreSortingMode = ChallengeDTO.ScoreSortingMode.Ascending,
                NumberOfTurns = 3,
                Duration = TimeSpan.FromHours(26),
                RankingCategory = "tank \"T-34\" \\ tier 2"
            };

            // The properties are set here in the order the expected text lists them.
            string json = new GeneratedSerializer().Serialize(request);

            // A 26-hour Duration is written as "1.02:00:00". In RankingCategory each quote becomes
            // \" and the backslash becomes \\.
            Assert.Equal("{\"Participants\" : [7,12],\"ChallengeTurnMode\" : \"WeGo\",\"ChallengeScoringMode\" : \"BestOf\","
                + "\"ScoreSortingMode\" : \"Ascending\",\"NumberOfTurns\" : 3,\"Duration\" : \"1.02:00:00\","
                + "\"RankingCategory\" : \"tank \\\"T-34\\\" \\\\ tier 2\"}", json);
        }

        [Fact]
        public void WritesAChallengeWithItsNestedParticipantsTurnsAndNulls()
        {
            var challenge = new ChallengeDTO
            {
                Id = 42,
                Creator = new LimitedUserDTO { Id = 7, DisplayName = "Ann", PlatformType = UserType.Anonymous },
                CreatorId = 7,
                Participants = new List<ChallengeParticipantDTO>
                {
                    new ChallengeParticipantDTO
                    {
                        // The participant's User is left unset and is written as null ahead of
                        // UserId.
                        UserId = 12,
                        Turns = new List<ChallengeTurnDTO>
                        {
                            new ChallengeTurnDTO { Score = 900, MetaData = "tank=3", BestTurn = true, SubmissionTimestamp = new DateTime(2014, 5, 6, 7, 8, 9) }
                        },
                        CurrentScore = 900,
                        State = ChallengeDTO.ParticipantState.WaitingForOponents,
                        Result = ChallengeResultDTO.ChallengeResult.Forfit,
                        ResultRank = 2,
                        ResultScore = 900,
                        RankChange = new PlayerRankChange { Delta = -1.5, ResultScore = 10 }
                    }
                },
                NumberOfTurns = 1,
                CurrentState = ChallengeDTO.ParticipantState.WaitingForTurn,
                ResultState = ChallengeResultDTO.ChallengeResult.InProgress,
                CreationTime = new DateTime(2014, 5, 6)
            };

            string json = new GeneratedSerializer().Serialize(challenge);

            // Properties the test never sets are still written: references as null and enums by
            // name. This type's sort key is "ChallengeScoreSortingMode", while the request's is
            // "ScoreSortingMode".
            Assert.Equal("{\"Id\" : 42,"
                + "\"Creator\" : {\"Id\" : 7,\"FacebookID\" : null,\"GCID\" : null,\"DisplayName\" : \"Ann\",\"AvatarURL\" : null,\"PlatformType\" : \"Anonymous\"},"
                + "\"CreatorId\" : 7,"
                + "\"Participants\" : [{\"User\" : null,\"UserId\" : 12,"
                + "\"Turns\" : [{\"Score\" : 900,\"MetaData\" : \"tank=3\",\"BestTurn\" : true,\"SubmissionTimestamp\" : \"05/06/2014 07:08:09\"}],"
                + "\"CurrentScore\" : 900,\"State\" : \"WaitingForOponents\",\"Result\" : \"Forfit\",\"ResultRank\" : 2,\"ResultScore\" : 900,"
                + "\"RankChange\" : {\"Delta\" : -1.5,\"ResultScore\" : 10}}],"
                + "\"ChallengeTurnMode\" : \"IGoYouGo\",\"ChallengeScoringMode\" : \"Total\",\"ChallengeScoreSortingMode\" : \"Descending\","
                + "\"NumberOfTurns\" : 1,\"CurrentState\" : \"WaitingForTurn\",\"ResultState\" : \"InProgress\",\"ExpiryDate\" : null,"
                + "\"RankingCategory\" : null,\"UpdateTime\" : null,\"CreationTime\" : \"05/06/2014 00:00:00\"}", json);
        }

        [Fact]
        public void RefusesATypeItHasNoWriterFor()
        {
            var serializer = new GeneratedSerializer();

            // A subclass of ChallengeDTO gets no writer even though its base type has one, so the
            // writer lookup does not fall back to base types. The exception thrown is a plain
            // Exception.
            var error = Assert.Throws<Exception>(() => serializer.Serialize(new DerivedChallenge()));
            Assert.Contains("Can't find serializer for type", error.Message);
        }

        private class DerivedChallenge : ChallengeDTO
        {
        }
    }
}
