using System;
using System.Collections.Generic;
using MobileGameServices.DtoModels;
using RestSharp;

namespace Elvevik.MGS.MGSClient
{
    /// <summary>
    /// The logged-in user's challenges. Each challenge comes back as that user sees it: its
    /// CurrentState and ResultState are the user's own.
    /// </summary>
    public class MGSChallenges
    {
        private readonly MGS m_mgs;

        internal MGSChallenges(MGS mgs)
        {
            m_mgs = mgs;
        }

        public void GetChalenges(Action<IMGSResult<List<ChallengeDTO>>> callback)
        {
            m_mgs.Send(new RestRequest("challenges", Method.GET), null, callback);
        }

        /// <summary>
        /// Up to count other players to challenge, the nearest in ranking first; none is an error.
        /// </summary>
        public void FindParticipants(int count, Action<IMGSResult<List<ChallengeParticipantDTO>>> callback)
        {
            RestRequest request = new RestRequest("challenges/participants", Method.GET);
            request.AddQueryParameter("count", count.ToString());
            m_mgs.Send(request, null, callback);
        }

        public void CreateChallange(ChallengeCreateRequest challenge, Action<IMGSResult<ChallengeDTO>> callback)
        {
            m_mgs.Send(new RestRequest("challenges", Method.POST), challenge, callback);
        }

        public void SubmitTurn(ChallengeTurnDTO turn, long challengeId, Action<IMGSResult<ChallengeDTO>> callback)
        {
            m_mgs.Send(new RestRequest("challenges/" + challengeId + "/turns", Method.POST), turn, callback);
        }

        public void MarkChallengeResultRead(long challengeId, Action<IMGSResult<ChallengeDTO>> callback)
        {
            m_mgs.Send(new RestRequest("challenges/" + challengeId + "/read", Method.POST), null, callback);
        }

        /// <summary>
        /// The ranking points the user would gain by beating the opponent.
        /// </summary>
        public void GetRankChangeEstimate(string rankingCategory, int opponentId, Action<IMGSResult<PlayerRankChange>> callback)
        {
            RestRequest request = new RestRequest("challenges/rankestimate", Method.GET);
            request.AddQueryParameter("category", rankingCategory);
            request.AddQueryParameter("opponent", opponentId.ToString());
            m_mgs.Send(request, null, callback);
        }
    }
}
