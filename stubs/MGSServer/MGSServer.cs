// Stand-in for the game's MGS server: users, sessions, friends, challenges and leaderboards in
// memory, over HTTP on 127.0.0.1, answering the requests of the client in Elvevik.MGS.MGSClient.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using MobileGameServices.DtoModels;
using MobileGameServices.Serializer;

namespace MobileGameServices.Server
{
    public class MGSServer : IDisposable
    {
        public const string SessionHeader = "X-MGS-Session";
        public const string VersionHeader = "X-MGS-Client-Version";

        private readonly HttpListener m_listener = new HttpListener();
        private readonly GeneratedSerializer m_serializer = new GeneratedSerializer();
        private readonly string m_revision;
        private readonly ServerLeaderboards m_leaderboards;
        private readonly ServerChallenges m_challenges;
        private readonly List<UserDTO> m_users = new List<UserDTO>();
        private readonly Dictionary<int, List<string>> m_friendFacebookIds = new Dictionary<int, List<string>>();
        private readonly Dictionary<string, int> m_sessions = new Dictionary<string, int>();
        private Thread m_thread;

        public TextWriter Log;

        /// <summary>
        /// A non-empty revision refuses the log-in of clients of another version.
        /// </summary>
        public MGSServer(int port, string revision, IList<string> leaderboards)
        {
            Port = port;
            m_revision = revision;
            m_leaderboards = new ServerLeaderboards(leaderboards);
            m_challenges = new ServerChallenges(m_leaderboards);
            m_listener.Prefixes.Add(BaseUrl);
        }

        public int Port { get; private set; }

        public string BaseUrl { get { return "http://127.0.0.1:" + Port + "/"; } }

        public void Start()
        {
            m_listener.Start();
            m_thread = new Thread(Serve) { IsBackground = true, Name = "MGSServer" };
            m_thread.Start();
        }

        public void Dispose()
        {
            m_listener.Close();
        }

        private void Serve()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            while (m_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = m_listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                Answer(context);
            }
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            int status = 200;
            string body;
            try
            {
                string text;
                using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
                {
                    text = reader.ReadToEnd();
                }
                string[] path = request.Url.AbsolutePath.Trim('/').Split('/');
                body = Route(context, request.HttpMethod + " " + path[0], path, text);
            }
            catch (ServerRefusal refusal)
            {
                status = refusal.Status;
                body = refusal.Message;
            }
            catch (Exception e)
            {
                status = e is FormatException || e is ArgumentException || e is System.Text.Json.JsonException ? 400 : 500;
                body = e.Message;
            }
            if (Log != null)
            {
                Log.WriteLine(request.HttpMethod + " " + request.Url.PathAndQuery + " -> " + status);
            }
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = status == 200 ? "application/json" : "text/plain";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private string Route(HttpListenerContext context, string route, string[] path, string body)
        {
            HttpListenerRequest request = context.Request;
            lock (m_users)
            {
                if (route == "POST users" && path.Length == 2 && path[1] == "login")
                {
                    return Login(context, ServerJson.Read<LimitedUserDTO>(body));
                }
                UserDTO me = Session(request);
                switch (route)
                {
                case "POST users":
                    if (path.Length == 2 && path[1] == "logout")
                    {
                        m_sessions.Remove(request.Headers[SessionHeader]);
                        return "{}";
                    }
                    break;
                case "GET friends":
                    return Write(Friends(me));
                case "GET challenges":
                    if (path.Length == 2 && path[1] == "participants")
                    {
                        return Write(Participants(me, Number(request.QueryString["count"])));
                    }
                    if (path.Length == 2 && path[1] == "rankestimate")
                    {
                        return Write(m_challenges.Estimate(me.Id, Number(request.QueryString["opponent"])));
                    }
                    return Write(m_challenges.For(me.Id));
                case "POST challenges":
                    if (path.Length == 1)
                    {
                        return Write(m_challenges.Create(me, ServerJson.Read<ChallengeCreateRequest>(body), FindUser));
                    }
                    long id = long.Parse(path[1], CultureInfo.InvariantCulture);
                    if (path.Length == 3 && path[2] == "turns")
                    {
                        return Write(m_challenges.SubmitTurn(id, me.Id, ServerJson.Read<ChallengeTurnDTO>(body)));
                    }
                    if (path.Length == 3 && path[2] == "read")
                    {
                        return Write(m_challenges.MarkResultRead(id, me.Id));
                    }
                    break;
                case "GET leaderboards":
                    if (path.Length == 1)
                    {
                        return Write(m_leaderboards.Boards);
                    }
                    return Leaderboard(request, me, path);
                case "POST leaderboards":
                    if (path.Length == 3 && path[2] == "scores")
                    {
                        LeaderboardRecordEntry posted = ServerJson.Read<LeaderboardRecordEntry>(body);
                        LeaderboardRecordEntry entry = m_leaderboards.Submit(Board(path[1]), me.Id, posted.Value, posted.MetaData);
                        return Write(new LeaderboardPostResponse { LeaderboardGCID = path[1], Status = true, Entry = entry });
                    }
                    break;
                }
                throw new ServerRefusal(404, "no such request: " + request.HttpMethod + " " + request.Url.AbsolutePath);
            }
        }

        /// <summary>
        /// A user is known by platform and account (the Facebook id, else GCID); each log-in
        /// refreshes the name (a nameless user is "Player" and its id), avatar and friends and
        /// opens a new session.
        /// </summary>
        private string Login(HttpListenerContext context, LimitedUserDTO login)
        {
            HttpListenerRequest request = context.Request;
            if (!string.IsNullOrEmpty(m_revision) && request.Headers[VersionHeader] != m_revision)
            {
                throw new ServerRefusal(426, "client version " + request.Headers[VersionHeader] + " does not match revision " + m_revision);
            }
            string account = login.PlatformType == UserType.FaceBook ? login.FacebookID : login.GCID;
            if (string.IsNullOrEmpty(account))
            {
                throw new ServerRefusal(400, "a log-in needs an account id");
            }
            UserDTO user = m_users.Find(u => u.PlatformType == login.PlatformType && (u.PlatformType == UserType.FaceBook ? u.FacebookID : u.GCID) == account);
            if (user == null)
            {
                user = new UserDTO { Id = m_users.Count + 1, PlatformType = login.PlatformType, DateCreated = DateTime.UtcNow, GameData = new UserGameDTO { Installed = true } };
                m_users.Add(user);
            }
            user.FacebookID = login.FacebookID;
            user.GCID = login.GCID;
            user.DisplayName = string.IsNullOrEmpty(login.DisplayName) ? "Player " + user.Id : login.DisplayName;
            user.AvatarURL = login.AvatarURL;
            string friends = request.QueryString["friends"];
            m_friendFacebookIds[user.Id] = new List<string>(string.IsNullOrEmpty(friends) ? new string[0] : friends.Split(','));
            string session = Guid.NewGuid().ToString("N");
            m_sessions[session] = user.Id;
            context.Response.Headers.Add(SessionHeader, session);
            return Write(user);
        }

        private UserDTO Session(HttpListenerRequest request)
        {
            int userId;
            string session = request.Headers[SessionHeader];
            if (session == null || !m_sessions.TryGetValue(session, out userId))
            {
                throw new ServerRefusal(401, "not logged in");
            }
            return FindUser(userId);
        }

        private UserDTO FindUser(int id)
        {
            return m_users.Find(u => u.Id == id);
        }

        /// <summary>
        /// Friends are the users either side named among its Facebook friends at log-in.
        /// </summary>
        private List<UserDTO> Friends(UserDTO me)
        {
            return m_users.FindAll(u => u != me && !string.IsNullOrEmpty(u.FacebookID) && !string.IsNullOrEmpty(me.FacebookID) &&
                (m_friendFacebookIds[me.Id].Contains(u.FacebookID) || m_friendFacebookIds[u.Id].Contains(me.FacebookID)));
        }

        /// <summary>
        /// Opponents for a new challenge: the other users, nearest in ranking points first.
        /// </summary>
        private List<ChallengeParticipantDTO> Participants(UserDTO me, int count)
        {
            Guid board = m_leaderboards.RankedBoard;
            int mine = m_leaderboards.ValueOf(board, me.Id);
            List<UserDTO> others = m_users.FindAll(u => u != me);
            others.Sort((x, y) =>
            {
                int byGap = Math.Abs(m_leaderboards.ValueOf(board, x.Id) - mine).CompareTo(Math.Abs(m_leaderboards.ValueOf(board, y.Id) - mine));
                return byGap != 0 ? byGap : x.Id.CompareTo(y.Id);
            });
            if (others.Count == 0)
            {
                throw new ServerRefusal(404, "no other player to challenge");
            }
            List<ChallengeParticipantDTO> list = new List<ChallengeParticipantDTO>();
            for (int i = 0; i < others.Count && i < count; ++i)
            {
                list.Add(new ChallengeParticipantDTO { User = others[i], UserId = others[i].Id });
            }
            return list;
        }

        private string Leaderboard(HttpListenerRequest request, UserDTO me, string[] path)
        {
            Guid board = Board(path[1]);
            string what = path.Length > 2 ? path[2] : string.Empty;
            if (what == "me" || (what == "users" && path.Length == 4))
            {
                UserDTO user = what == "me" ? me : FindUser(Number(path[3]));
                if (user == null)
                {
                    throw new ServerRefusal(404, "no such user");
                }
                return Write(new LeaderboardRecord { Entry = m_leaderboards.Find(board, user.Id), User = user });
            }
            List<LeaderboardRecordEntry> ranked = m_leaderboards.Ranked(board);
            if (what == "friends")
            {
                List<UserDTO> friends = Friends(me);
                friends.Add(me);
                return Write(View(board, me, ranked.FindAll(e => friends.Exists(f => f.Id == e.UserId)), 1, int.MaxValue));
            }
            if (what == "top")
            {
                return Write(View(board, me, ranked, 1, Number(request.QueryString["count"])));
            }
            if (what == "scores")
            {
                return Write(View(board, me, ranked, Number(request.QueryString["page"]), Number(request.QueryString["pageSize"])));
            }
            throw new ServerRefusal(404, "no such leaderboard request");
        }

        /// <summary>
        /// Page numbers start at 1; OnPageIndex is the user's index on the page, or -1.
        /// </summary>
        private LeaderboardViewDTO View(Guid board, UserDTO me, List<LeaderboardRecordEntry> entries, int page, int pageSize)
        {
            if (page < 1 || pageSize < 1)
            {
                throw new ServerRefusal(400, "pages start at 1 and hold one entry or more");
            }
            LeaderboardViewDTO view = new LeaderboardViewDTO
            {
                Entries = new List<LeaderboardRecord>(),
                Leaderboard = m_leaderboards.Boards.Find(b => b.LeaderboardID == board),
                Page = page,
                PagesCount = (int)((entries.Count + (long)pageSize - 1) / pageSize),
                TotalEntriesCount = entries.Count,
                OnPageIndex = -1
            };
            for (long i = (page - 1) * (long)pageSize; i < entries.Count && i < page * (long)pageSize; ++i)
            {
                if (entries[(int)i].UserId == me.Id)
                {
                    view.OnPageIndex = view.Entries.Count;
                }
                view.Entries.Add(new LeaderboardRecord { Entry = entries[(int)i], User = FindUser(entries[(int)i].UserId) });
            }
            return view;
        }

        private Guid Board(string id)
        {
            Guid board;
            if (!Guid.TryParse(id, out board) || !m_leaderboards.Exists(board))
            {
                throw new ServerRefusal(404, "no leaderboard " + id);
            }
            return board;
        }

        private static int Number(string text)
        {
            return int.Parse(text, CultureInfo.InvariantCulture);
        }

        private string Write<T>(List<T> list)
        {
            List<string> items = list.ConvertAll(item => m_serializer.Serialize(item));
            return "[" + string.Join(",", items) + "]";
        }

        private string Write(object dto)
        {
            return m_serializer.Serialize(dto);
        }
    }
}
