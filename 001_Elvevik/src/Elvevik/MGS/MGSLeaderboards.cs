/*
 * Builds leaderboard requests and passes them to MGS.Send, which adds the session header and runs
 * the callback on the player loop. Board ids go into the path in the Guid's default hyphenated
 * form.
 */
using System;
using System.Collections.Generic;
using MobileGameServices.DtoModels;
using RestSharp;

namespace Elvevik.MGS.MGSClient
{
    /// <summary>
    /// Leaderboards by id. Ranks and pages count from 1; a record without an entry means the user
    /// has no score on that board.
    /// </summary>
    public class MGSLeaderboards
    {
        private readonly MGS m_mgs;

        internal MGSLeaderboards(MGS mgs)
        {
            m_mgs = mgs;
        }

        public void GetLeaderboards(MGSRequestCallback<List<LeaderboardDTO>> callback)
        {
            m_mgs.Send(new RestRequest("leaderboards", Method.GET), null, callback);
        }

        public void GetMyScore(Guid leaderboardId, MGSRequestCallback<LeaderboardRecord> callback)
        {
            // Uses the session's user on the server side, so no user id is sent.
            m_mgs.Send(new RestRequest("leaderboards/" + leaderboardId + "/me", Method.GET), null, callback);
        }

        public void GetUserScore(Guid leaderboardId, int userId, MGSRequestCallback<LeaderboardRecord> callback)
        {
            m_mgs.Send(new RestRequest("leaderboards/" + leaderboardId + "/users/" + userId, Method.GET), null, callback);
        }

        public void GetScores(Guid leaderboardId, int pageSize, int page, MGSRequestCallback<LeaderboardViewDTO> callback)
        {
            RestRequest request = new RestRequest("leaderboards/" + leaderboardId + "/scores", Method.GET);
            // Pages are sent as given, so by the rule above pageSize 10 and page 2 ask for ranks
            // 11 to 20.
            request.AddQueryParameter("pageSize", pageSize.ToString());
            request.AddQueryParameter("page", page.ToString());
            m_mgs.Send(request, null, callback);
        }

        public void GetTopRecords(Guid leaderboardId, int count, MGSRequestCallback<LeaderboardViewDTO> callback)
        {
            RestRequest request = new RestRequest("leaderboards/" + leaderboardId + "/top", Method.GET);
            // Count goes to the server as-is; there is no check here on how many records come
            // back.
            request.AddQueryParameter("count", count.ToString());
            m_mgs.Send(request, null, callback);
        }

        public void GetMeAndFriends(Guid leaderboardId, MGSRequestCallback<LeaderboardViewDTO> callback)
        {
            // Friends are resolved by the server from the session, so no ids are sent.
            m_mgs.Send(new RestRequest("leaderboards/" + leaderboardId + "/friends", Method.GET), null, callback);
        }

        /// <summary>
        /// The value replaces the user's earlier score on the board.
        /// </summary>
        public void SubmitToLeaderboard(Guid leaderboardId, int value, Action<bool> callback)
        {
            // The board id travels both in the path and in the body.
            LeaderboardRecordEntry entry = new LeaderboardRecordEntry { LeaderboardId = leaderboardId, Value = value };
            // The answer is read only on success because of the short-circuit; a transport failure
            // or an answer whose Status is false both report false.
            m_mgs.Send(new RestRequest("leaderboards/" + leaderboardId + "/scores", Method.POST), entry,
                (LeaderboardPostResponse response, bool success, MGSStatusCode code) => callback(success && response.Status));
        }
    }
}
