using System;
using System.Collections.Generic;
using Elvevik.MGS.MGSClient;
using MobileGameServices.DtoModels;
using UnityEngine;
using Xunit;

[Collection("MGS")]
public class MGSClientTests
{
    /// <summary>
    /// As PostGame and ChallengeMode call it: the challenger finds an opponent, creates a one-turn
    /// challenge and plays; the opponent lists it, answers with a lower score and reads the
    /// result; the challenger then sees the win and the ranking points that came with it.
    /// </summary>
    [Fact]
    public void ChallengeRoundTrip()
    {
        UserDTO opponent = MGSWorld.LogIn("device-opponent");
        UserDTO challenger = MGSWorld.LogIn("device-challenger");

        IMGSResult<List<ChallengeParticipantDTO>> found = MGSWorld.Await<IMGSResult<List<ChallengeParticipantDTO>>>(cb => MGS.Instance.Challenges.FindParticipants(1, cb));
        Assert.Equal(MGSResultStatus.Success, found.Status);
        LimitedUserDTO challenged = found.Value.Find(p => p.User.Id == opponent.Id).User;

        ChallengeCreateRequest request = new ChallengeCreateRequest
        {
            ChallengeScoringMode = ChallengeDTO.ScoringMode.BestOf,
            ChallengeTurnMode = ChallengeDTO.TurnMode.IGoYouGo,
            NumberOfTurns = 1,
            Participants = new List<int> { challenger.Id, challenged.Id },
            Duration = TimeSpan.FromHours(24)
        };
        IMGSResult<ChallengeDTO> created = MGSWorld.Await<IMGSResult<ChallengeDTO>>(cb => MGS.Instance.Challenges.CreateChallange(request, cb));
        IMGSResult<ChallengeDTO> sent = MGSWorld.Await<IMGSResult<ChallengeDTO>>(cb => MGS.Instance.Challenges.SubmitTurn(new ChallengeTurnDTO { Score = 1200, MetaData = "AQID" }, created.Value.Id, cb));
        Assert.Equal(ChallengeDTO.ParticipantState.WaitingForOponents, sent.Value.CurrentState);

        MGSWorld.LogIn("device-opponent");
        IMGSResult<List<ChallengeDTO>> incoming = MGSWorld.Await<IMGSResult<List<ChallengeDTO>>>(cb => MGS.Instance.Challenges.GetChalenges(cb));
        ChallengeDTO challenge = incoming.Value.Find(c => c.Id == created.Value.Id);
        Assert.Equal(ChallengeDTO.ParticipantState.WaitingForTurn, challenge.CurrentState);
        ChallengeTurnDTO theirTurn = challenge.Participants.Find(p => p.User.Id != MGS.Instance.User.Id).Turns[0];
        Assert.Equal("AQID", theirTurn.MetaData);

        IMGSResult<ChallengeDTO> answered = MGSWorld.Await<IMGSResult<ChallengeDTO>>(cb => MGS.Instance.Challenges.SubmitTurn(new ChallengeTurnDTO { Score = theirTurn.Score - 300 }, challenge.Id, cb));
        Assert.Equal(ChallengeResultDTO.ChallengeResult.Lost, answered.Value.ResultState);
        IMGSResult<ChallengeDTO> read = MGSWorld.Await<IMGSResult<ChallengeDTO>>(cb => MGS.Instance.Challenges.MarkChallengeResultRead(challenge.Id, cb));
        Assert.Equal(ChallengeDTO.ParticipantState.ResultsAcknowledged, read.Value.CurrentState);

        MGSWorld.LogIn("device-challenger");
        IMGSResult<List<ChallengeDTO>> mine = MGSWorld.Await<IMGSResult<List<ChallengeDTO>>>(cb => MGS.Instance.Challenges.GetChalenges(cb));
        ChallengeDTO result = mine.Value.Find(c => c.Id == challenge.Id);
        Assert.Equal(ChallengeDTO.ParticipantState.Finished, result.CurrentState);
        Assert.Equal(ChallengeResultDTO.ChallengeResult.Win, result.ResultState);
        Assert.True(result.Participants.Find(p => p.UserId == challenger.Id).RankChange.Delta > 0);
    }

    /// <summary>
    /// As ChallengeResultsScreen's tutorial reward and ChallengeLeaderboard's pages use it.
    /// </summary>
    [Fact]
    public void LeaderboardSubmitAndReadBack()
    {
        UserDTO me = MGSWorld.LogIn("device-leader");
        List<LeaderboardDTO> boards = null;
        MGS.Instance.Leaderboards.GetLeaderboards((lb, success, code) => boards = lb);
        MGSWorld.RunUntil(() => boards != null);
        Guid ranked = boards.Find(b => b.Name == MGSWorld.RankedBoard).LeaderboardID;

        bool? submitted = null;
        MGS.Instance.Leaderboards.SubmitToLeaderboard(ranked, 100000, ok => submitted = ok);
        MGSWorld.RunUntil(() => submitted.HasValue);
        Assert.True(submitted.Value);

        LeaderboardRecord record = null;
        MGS.Instance.Leaderboards.GetMyScore(ranked, (r, success, code) => record = r);
        MGSWorld.RunUntil(() => record != null);
        Assert.Equal(100000, record.Entry.Value);
        Assert.Equal(1, record.Entry.Rank);

        LeaderboardViewDTO page = null;
        MGS.Instance.Leaderboards.GetScores(ranked, 1, record.Entry.Rank, (view, success, code) => page = view);
        MGSWorld.RunUntil(() => page != null);
        Assert.Equal(me.Id, page.Entries[0].User.Id);
        Assert.Equal(page.TotalEntriesCount, page.PagesCount);
    }

    /// <summary>
    /// A client of another version is refused at log-in, with the code Garage explains to the
    /// player, and stays logged out.
    /// </summary>
    [Fact]
    public void LogInOfAnOutdatedClientIsRefused()
    {
        MGS.Instance.Logout();
        MGS.Instance.ClientVersion = "r41";
        SystemInfo.deviceUniqueIdentifier = "device-outdated";
        MGSStatusCode? refusal = null;
        Action<bool, MGSStatusCode> loggedIn = (ok, code) => refusal = code;
        LoginToMGS.Instance.OnMGSLoggedIn += loggedIn;
        LoginToMGS.Instance.RequestLogin();
        MGSWorld.RunUntil(() => refusal.HasValue);
        LoginToMGS.Instance.OnMGSLoggedIn -= loggedIn;
        Assert.Equal(MGSStatusCode.revisionMismatch, refusal.Value);
        Assert.False(MGS.Instance.IsLoggedIn);
    }
}
