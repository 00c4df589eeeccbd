using System;
using System.Collections.Generic;
using System.Reflection;
using Elvevik.MGS.MGSClient;
using MobileGameServices.DtoModels;
using UnityEngine;
using Xunit;

[Collection("GameData")]
public class MGSClientTests : IDisposable
{
    private readonly string m_device = SystemInfo.deviceUniqueIdentifier;

    /// <summary>
    /// Each test leaves an empty player loop, no singleton on a destroyed object, and the device as
    /// it found them.
    /// </summary>
    public void Dispose()
    {
        PlayerLoop.Reset();
        PlayerPrefs.DeleteAll();
        foreach (Type type in typeof(PersistentGameData).Assembly.GetTypes())
        {
            foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType) && !type.ContainsGenericParameters && !f.IsLiteral && !f.IsInitOnly && !(UnityEngine.Object)f.GetValue(null))
                {
                    f.SetValue(null, null);
                }
            }
        }
        foreach (FieldInfo f in typeof(GameWorld).GetFields(BindingFlags.Static | BindingFlags.Public))
        {
            f.SetValue(null, null);
        }
        SystemInfo.deviceUniqueIdentifier = m_device;
    }

    /// <summary>
    /// The challenger sends a turn carrying MultiplayerChallengeSelector's metadata, as PostGame
    /// does; the opponent's ChallengeRefresher counts it as incoming, the opponent decodes the
    /// challenger's tanks, answers with a lower score and reads the result; the challenger's
    /// ChallengeRefresher then counts a finished challenge, won, with ranking points gained.
    /// </summary>
    [Fact]
    public void ChallengeRoundTrip()
    {
        FrontendWorld.Build(new ShopItem[0]);
        EnemyTank[] enemies = { Enemy("enemy_1"), Enemy("enemy_2") };
        UserDTO opponent = MGSWorld.LogIn("device-opponent");
        UserDTO challenger = MGSWorld.LogIn("device-challenger");

        IMGSResult<List<ChallengeParticipantDTO>> found = MGSWorld.Await<IMGSResult<List<ChallengeParticipantDTO>>>(cb => MGS.Instance.Challenges.FindParticipants(1, cb));
        Assert.Equal(opponent.Id, found.Value[0].User.Id);
        ChallengeCreateRequest request = new ChallengeCreateRequest
        {
            ChallengeScoringMode = ChallengeDTO.ScoringMode.BestOf,
            ChallengeTurnMode = ChallengeDTO.TurnMode.IGoYouGo,
            NumberOfTurns = 1,
            Participants = new List<int> { challenger.Id, found.Value[0].User.Id },
            Duration = TimeSpan.FromHours(24)
        };
        MultiplayerChallengeSelector.ChallengeMetaData sent = new MultiplayerChallengeSelector.ChallengeMetaData
        {
            Enemies = enemies, ChallengerTank = PersistentGameData.Instance.CurrentTank, ChallengerTankTPI = 140, PerfectShots = 3, BattleTime = 61.5f
        };
        IMGSResult<ChallengeDTO> created = MGSWorld.Await<IMGSResult<ChallengeDTO>>(cb => MGS.Instance.Challenges.CreateChallange(request, cb));
        ChallengeTurnDTO turn = new ChallengeTurnDTO { Score = 1200, MetaData = MultiplayerChallengeSelector.SerializeChallenge(sent) };
        MGSWorld.Await<IMGSResult<ChallengeDTO>>(cb => MGS.Instance.Challenges.SubmitTurn(turn, created.Value.Id, cb));

        MGSWorld.LogIn("device-opponent");
        ChallengeDTO incoming = Refresh().Find(c => c.Id == created.Value.Id);
        Assert.Equal(1, ChallengeRefresher.Instance.NumIncomingChallenges);
        Assert.True(PersistentGameData.Instance.HasChallengeNotifications);
        ChallengeParticipantDTO them = incoming.Participants.Find(p => p.User.Id != MGS.Instance.User.Id);
        MultiplayerChallengeSelector.ChallengeMetaData received = MultiplayerChallengeSelector.DeserializeChallenge(them.Turns[0].MetaData);
        Assert.Equal(enemies, received.Enemies);
        Assert.Equal("tank_1", received.ChallengerTank.ID);
        Assert.Equal(140, received.ChallengerTankTPI);

        IMGSResult<ChallengeDTO> answered = MGSWorld.Await<IMGSResult<ChallengeDTO>>(cb => MGS.Instance.Challenges.SubmitTurn(new ChallengeTurnDTO { Score = them.Turns[0].Score - 300 }, incoming.Id, cb));
        Assert.Equal(ChallengeResultDTO.ChallengeResult.Lost, answered.Value.ResultState);
        IMGSResult<ChallengeDTO> read = MGSWorld.Await<IMGSResult<ChallengeDTO>>(cb => MGS.Instance.Challenges.MarkChallengeResultRead(incoming.Id, cb));
        Assert.Equal(ChallengeDTO.ParticipantState.ResultsAcknowledged, read.Value.CurrentState);

        MGSWorld.LogIn("device-challenger");
        ChallengeDTO result = Refresh().Find(c => c.Id == incoming.Id);
        Assert.Equal(1, ChallengeRefresher.Instance.NumFinishedChallenges);
        Assert.Equal(ChallengeResultDTO.ChallengeResult.Win, result.ResultState);
        Assert.True(result.Participants.Find(p => p.UserId == challenger.Id).RankChange.Delta > 0);
        FrontendWorld.NoErrors();
    }

    /// <summary>
    /// The player presses an unread finished challenge (lost) in ChallengeMode's list: ChallengeResults
    /// shows it, marks it read and the profile counts it. Back in the list the challenge is read
    /// (ResultsAcknowledged); pressing it again shows the result without counting it a second time.
    /// </summary>
    [Fact]
    public void ReadingAChallengeResultAgainFromTheListCountsItOnlyOnceInTheProfile()
    {
        FrontendWorld.Build(new ShopItem[0], typeof(Garage), typeof(ChallengeMode), typeof(ChallengeResultsScreen));
        PlayerLoop.Build(() => FrontendWorld.Wire(new GameObject("ChallengeTankView").AddComponent<ChallengeTankView>(), 1));
        // The rewards asset needs a band: the results screen looks up the reward for the TPI.
        GameWorld.Set(GameWorld.Persistent.ChallengeRewards, "m_rewardBands", new[] { new ChallengeRewardsData.RewardBand() });
        string played = MultiplayerChallengeSelector.SerializeChallenge(new MultiplayerChallengeSelector.ChallengeMetaData
        {
            Enemies = new[] { Enemy("enemy_1") }, ChallengerTank = PersistentGameData.Instance.CurrentTank, ChallengerTankTPI = 100
        });
        UserDTO me = MGSWorld.LogIn("device-reviewer");
        UserDTO rival = MGSWorld.LogIn("device-rival");
        ChallengeCreateRequest request = new ChallengeCreateRequest { ChallengeTurnMode = ChallengeDTO.TurnMode.IGoYouGo, NumberOfTurns = 1, Participants = new List<int> { rival.Id, me.Id } };
        long id = MGSWorld.Await<IMGSResult<ChallengeDTO>>(cb => MGS.Instance.Challenges.CreateChallange(request, cb)).Value.Id;
        MGSWorld.Await<IMGSResult<ChallengeDTO>>(cb => MGS.Instance.Challenges.SubmitTurn(new ChallengeTurnDTO { Score = 1200, MetaData = played }, id, cb));
        MGSWorld.LogIn("device-reviewer");
        MGSWorld.Await<IMGSResult<ChallengeDTO>>(cb => MGS.Instance.Challenges.SubmitTurn(new ChallengeTurnDTO { Score = 900, MetaData = played }, id, cb));

        ChallengeMode mode = FrontendWorld.Screen<ChallengeMode>();
        Transform list = GameWorld.Get<UIGrid>(mode, "m_challengesGrid").transform;
        ChallengeDTO.ParticipantState[] seen = { ChallengeDTO.ParticipantState.Finished, ChallengeDTO.ParticipantState.ResultsAcknowledged };
        FrontendWorld.Goto("ChallengeMode");
        foreach (ChallengeDTO.ParticipantState state in seen)
        {
            // The list's button for the challenge, pressed as NGUI sends it.
            MGSWorld.RunUntil(() => list.childCount == 1 && list.GetChild(0).GetComponent<ChallengeButton>().ChallengeState == state);
            FrontendWorld.Click(list.GetChild(0).GetComponent<ChallengeButton>(), "OnChallengePressed");
            PlayerLoop.Run(10);
            Assert.Equal("ChallengeResults", FrontendWorld.Frontend.CurrentScreen.name);
            Assert.Equal(1, PlayerProfile.Instance.NumChallengesPlayed);
            Assert.Equal(1, PlayerProfile.Instance.NumChallengesLost);
            Assert.Equal(0, PlayerProfile.Instance.NumChallengesWon);
            // Once the server has it read, back to the list, which asks for the challenges again.
            MGSWorld.RunUntil(() => Refresh()[0].CurrentState == ChallengeDTO.ParticipantState.ResultsAcknowledged);
            FrontendWorld.Frontend.GoBack();
            PlayerLoop.Run(10);
        }
        // Not FrontendWorld.NoErrors(): the anonymous rival has no Facebook id, and the list's
        // avatar request for it logs an error (ChallengeButton.IsVisible, FacebookImageCacher).
    }

    /// <summary>
    /// Points submitted to the ranked board (as the challenge tutorial's reward is) show when the
    /// player opens ChallengeLeaderboard: points and the player's row at rank 1, on the board the
    /// selector found by name.
    /// </summary>
    [Fact]
    public void LeaderboardSubmitAndReadBack()
    {
        MGSWorld.LogIn("device-leader");
        FrontendWorld.Build(new ShopItem[0], typeof(Garage), typeof(ChallengeLeaderboard));
        ChallengeLeaderboard screen = FrontendWorld.Screen<ChallengeLeaderboard>();
        MultiplayerChallengeSelector selector = GameWorld.Get<MultiplayerChallengeSelector>(screen, "m_challengeSelector");
        GameWorld.Set(selector, "m_rankedLeaderboardName", MGSWorld.RankedBoard);
        bool? found = null;
        selector.RefreshLeaderboardID(ok => found = ok);
        MGSWorld.RunUntil(() => found.HasValue);
        Assert.True(found.Value);

        bool? submitted = null;
        MGS.Instance.Leaderboards.SubmitToLeaderboard(selector.RankedLeaderboardGUID, 100000, ok => submitted = ok);
        MGSWorld.RunUntil(() => submitted.HasValue);
        Assert.True(submitted.Value);

        FrontendWorld.Goto("ChallengeLeaderboard");
        UILabel points = GameWorld.Get<UILabel>(screen, "m_currentLeaderboardPtsLabel");
        MGSWorld.RunUntil(() => points.text == "100000");
        MGSWorld.RunUntil(() => GameWorld.Get<UILabel>(screen, "m_totalActivePlayersLabel").text != "-");
        List<LeaderboardEntry> rows = GameWorld.Get<List<LeaderboardEntry>>(screen, "m_leaderboardEntries");
        LeaderboardRecord mine = GameWorld.Get<LeaderboardRecord>(rows[0], "m_relatedRecord");
        Assert.Equal(MGS.Instance.User.Id, mine.User.Id);
        Assert.Equal(1, mine.Entry.Rank);
        FrontendWorld.NoErrors();
    }

    /// <summary>
    /// A client of another version is refused at log-in, with the code Garage explains to the
    /// player, and stays logged out.
    /// </summary>
    [Fact]
    public void LogInOfAnOutdatedClientIsRefused()
    {
        MGSWorld.LogIn("device-current");
        MGS.Instance.Logout();
        MGS.Instance.ClientVersion = "r41";
        MGSStatusCode? refusal = null;
        Action<bool, MGSStatusCode> loggedIn = (ok, code) => refusal = code;
        LoginToMGS.Instance.OnMGSLoggedIn += loggedIn;
        LoginToMGS.Instance.RequestLogin();
        MGSWorld.RunUntil(() => refusal.HasValue);
        LoginToMGS.Instance.OnMGSLoggedIn -= loggedIn;
        Assert.Equal(MGSStatusCode.revisionMismatch, refusal.Value);
        Assert.False(MGS.Instance.IsLoggedIn);
    }

    private static EnemyTank Enemy(string id)
    {
        EnemyTank tank = ScriptableObject.CreateInstance<EnemyTank>();
        tank.ID = id;
        TankManager.Instance.AllTanks.Add(tank);
        return tank;
    }

    private static List<ChallengeDTO> Refresh()
    {
        List<ChallengeDTO> received = null;
        ChallengeRefresher.Instance.OnChallengesReceived = (challenges, ok) => received = challenges;
        ChallengeRefresher.Instance.GetChallenges();
        MGSWorld.RunUntil(() => received != null);
        return received;
    }
}
