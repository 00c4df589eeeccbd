// Stand-in for the game's MGS server: challenges, their turns and results, in memory.
using System;
using System.Collections.Generic;
using MobileGameServices.DtoModels;

namespace MobileGameServices.Server
{
    public class ServerChallenges
    {
        private const double RankFactor = 32.0;

        private readonly List<ChallengeDTO> m_challenges = new List<ChallengeDTO>();
        private readonly ServerLeaderboards m_leaderboards;
        private long m_nextId = 1;

        public ServerChallenges(ServerLeaderboards leaderboards)
        {
            m_leaderboards = leaderboards;
        }

        public ChallengeDTO Create(UserDTO creator, ChallengeCreateRequest request, Func<int, UserDTO> findUser)
        {
            if (request.Participants == null || request.Participants.Count < 2 || !request.Participants.Contains(creator.Id) || request.NumberOfTurns < 1)
            {
                throw new ServerRefusal(400, "a challenge needs its creator among two or more participants and one turn or more");
            }
            ChallengeDTO challenge = new ChallengeDTO
            {
                Id = m_nextId++,
                Creator = creator,
                CreatorId = creator.Id,
                Participants = new List<ChallengeParticipantDTO>(),
                ChallengeTurnMode = request.ChallengeTurnMode,
                ChallengeScoringMode = request.ChallengeScoringMode,
                ChallengeScoreSortingMode = request.ScoreSortingMode,
                NumberOfTurns = request.NumberOfTurns,
                RankingCategory = request.RankingCategory,
                CreationTime = DateTime.UtcNow
            };
            if (request.Duration.HasValue)
            {
                challenge.ExpiryDate = challenge.CreationTime + request.Duration.Value;
            }
            foreach (int userId in request.Participants)
            {
                UserDTO user = findUser(userId);
                if (user == null || challenge.Participants.Exists(p => p.UserId == userId))
                {
                    throw new ServerRefusal(400, "unknown or repeated participant " + userId);
                }
                challenge.Participants.Add(new ChallengeParticipantDTO { User = user, UserId = userId, Turns = new List<ChallengeTurnDTO>() });
            }
            m_challenges.Add(challenge);
            Refresh(challenge);
            return View(challenge, creator.Id);
        }

        public List<ChallengeDTO> For(int userId)
        {
            List<ChallengeDTO> list = new List<ChallengeDTO>();
            foreach (ChallengeDTO challenge in m_challenges)
            {
                if (challenge.Participants.Exists(p => p.UserId == userId))
                {
                    Refresh(challenge);
                    list.Add(View(challenge, userId));
                }
            }
            return list;
        }

        /// <summary>
        /// Refused unless it is the user's turn: in IGoYouGo the participants play in list order,
        /// one turn each per round; in the other modes each plays its turns whenever it likes.
        /// </summary>
        public ChallengeDTO SubmitTurn(long id, int userId, ChallengeTurnDTO turn)
        {
            ChallengeDTO challenge = Get(id, userId);
            if (Participant(challenge, userId).State != ChallengeDTO.ParticipantState.WaitingForTurn)
            {
                throw new ServerRefusal(409, "it is not this user's turn in challenge " + id);
            }
            turn.SubmissionTimestamp = DateTime.UtcNow;
            Participant(challenge, userId).Turns.Add(turn);
            challenge.UpdateTime = turn.SubmissionTimestamp;
            Refresh(challenge);
            return View(challenge, userId);
        }

        public ChallengeDTO MarkResultRead(long id, int userId)
        {
            ChallengeDTO challenge = Get(id, userId);
            ChallengeParticipantDTO participant = Participant(challenge, userId);
            if (participant.State < ChallengeDTO.ParticipantState.Finished)
            {
                throw new ServerRefusal(409, "challenge " + id + " has no result yet");
            }
            participant.State = ChallengeDTO.ParticipantState.ResultsAcknowledged;
            return View(challenge, userId);
        }

        /// <summary>
        /// What the user would gain by beating the opponent on the ranked board.
        /// </summary>
        public PlayerRankChange Estimate(int userId, int opponentId)
        {
            double rating = m_leaderboards.ValueOf(m_leaderboards.RankedBoard, userId);
            double delta = RankFactor * (1.0 - Expected(rating, m_leaderboards.ValueOf(m_leaderboards.RankedBoard, opponentId)));
            return new PlayerRankChange { Delta = delta, ResultScore = rating + delta };
        }

        private ChallengeDTO Get(long id, int userId)
        {
            ChallengeDTO challenge = m_challenges.Find(c => c.Id == id);
            if (challenge == null || !challenge.Participants.Exists(p => p.UserId == userId))
            {
                throw new ServerRefusal(404, "no challenge " + id + " for this user");
            }
            Refresh(challenge);
            return challenge;
        }

        private static ChallengeParticipantDTO Participant(ChallengeDTO challenge, int userId)
        {
            return challenge.Participants.Find(p => p.UserId == userId);
        }

        /// <summary>
        /// The challenge as one participant sees it: its state and result are that participant's.
        /// </summary>
        private static ChallengeDTO View(ChallengeDTO c, int userId)
        {
            ChallengeParticipantDTO me = Participant(c, userId);
            return new ChallengeDTO
            {
                Id = c.Id, Creator = c.Creator, CreatorId = c.CreatorId, Participants = c.Participants,
                ChallengeTurnMode = c.ChallengeTurnMode, ChallengeScoringMode = c.ChallengeScoringMode,
                ChallengeScoreSortingMode = c.ChallengeScoreSortingMode, NumberOfTurns = c.NumberOfTurns,
                CurrentState = me.State, ResultState = me.Result, ExpiryDate = c.ExpiryDate,
                RankingCategory = c.RankingCategory, UpdateTime = c.UpdateTime, CreationTime = c.CreationTime
            };
        }

        private void Refresh(ChallengeDTO c)
        {
            if (c.Participants[0].State >= ChallengeDTO.ParticipantState.Finished)
            {
                return;
            }
            bool complete = c.Participants.TrueForAll(p => p.Turns.Count >= c.NumberOfTurns);
            bool expired = !complete && c.ExpiryDate.HasValue && DateTime.UtcNow >= c.ExpiryDate.Value;
            int played = 0;
            c.Participants.ForEach(p => played += p.Turns.Count);
            for (int i = 0; i < c.Participants.Count; ++i)
            {
                ChallengeParticipantDTO p = c.Participants[i];
                p.CurrentScore = Score(c, p);
                p.Result = ChallengeResultDTO.ChallengeResult.InProgress;
                bool canPlay = p.Turns.Count < c.NumberOfTurns &&
                    (c.ChallengeTurnMode != ChallengeDTO.TurnMode.IGoYouGo || played % c.Participants.Count == i);
                p.State = canPlay ? ChallengeDTO.ParticipantState.WaitingForTurn : ChallengeDTO.ParticipantState.WaitingForOponents;
            }
            if (complete || expired)
            {
                Finish(c, expired);
            }
        }

        /// <summary>
        /// On expiry everyone's result is Forfit and those who played more turns count as winners
        /// for the ranking; otherwise the better score wins (a shared best score is a draw). Ranking
        /// points move on the ranked board by the Elo rule, against each other participant.
        /// </summary>
        private void Finish(ChallengeDTO c, bool expired)
        {
            Guid board = m_leaderboards.RankedBoard;
            List<ChallengeParticipantDTO> ps = c.Participants;
            double[] deltas = new double[ps.Count];
            for (int i = 0; i < ps.Count; ++i)
            {
                int better = 0, equal = 0;
                double rating = m_leaderboards.ValueOf(board, ps[i].UserId);
                for (int j = 0; j < ps.Count; ++j)
                {
                    if (j == i)
                    {
                        continue;
                    }
                    int cmp = expired ? ps[i].Turns.Count.CompareTo(ps[j].Turns.Count) : Compare(c, ps[i].CurrentScore, ps[j].CurrentScore);
                    better += cmp < 0 ? 1 : 0;
                    equal += cmp == 0 ? 1 : 0;
                    double outcome = cmp > 0 ? 1.0 : (cmp == 0 ? 0.5 : 0.0);
                    deltas[i] += RankFactor * (outcome - Expected(rating, m_leaderboards.ValueOf(board, ps[j].UserId))) / (ps.Count - 1);
                }
                ps[i].ResultRank = better + 1;
                ps[i].ResultScore = ps[i].CurrentScore;
                ps[i].State = ChallengeDTO.ParticipantState.Finished;
                ps[i].Result = expired ? ChallengeResultDTO.ChallengeResult.Forfit :
                    better > 0 ? ChallengeResultDTO.ChallengeResult.Lost :
                    equal > 0 ? ChallengeResultDTO.ChallengeResult.Draw : ChallengeResultDTO.ChallengeResult.Win;
            }
            for (int i = 0; i < ps.Count; ++i)
            {
                int value = Math.Max(0, m_leaderboards.ValueOf(board, ps[i].UserId) + (int)Math.Round(deltas[i]));
                m_leaderboards.Submit(board, ps[i].UserId, value, null);
                ps[i].RankChange = new PlayerRankChange { Delta = deltas[i], ResultScore = value };
            }
            c.UpdateTime = DateTime.UtcNow;
        }

        private static double Expected(double rating, double opponentRating)
        {
            return 1.0 / (1.0 + Math.Pow(10.0, (opponentRating - rating) / 400.0));
        }

        /// <summary>
        /// Positive when score a is the better one under the challenge's sorting mode.
        /// </summary>
        private static int Compare(ChallengeDTO c, long a, long b)
        {
            return c.ChallengeScoreSortingMode == ChallengeDTO.ScoreSortingMode.Descending ? a.CompareTo(b) : b.CompareTo(a);
        }

        private static long Score(ChallengeDTO c, ChallengeParticipantDTO p)
        {
            long total = 0, best = 0;
            for (int i = 0; i < p.Turns.Count; ++i)
            {
                total += p.Turns[i].Score;
                best = (i == 0 || Compare(c, p.Turns[i].Score, best) > 0) ? p.Turns[i].Score : best;
            }
            switch (c.ChallengeScoringMode)
            {
            case ChallengeDTO.ScoringMode.BestOf:
                return best;
            case ChallengeDTO.ScoringMode.Average:
                return p.Turns.Count == 0 ? 0 : total / p.Turns.Count;
            default:
                return total;
            }
        }
    }
}
