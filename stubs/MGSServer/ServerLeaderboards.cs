// Stand-in for the game's MGS server: the leaderboards, in memory.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using MobileGameServices.DtoModels;
using MobileGameServices.DtoModels.Leaderboard;

namespace MobileGameServices.Server
{
    public class ServerLeaderboards
    {
        private readonly List<LeaderboardDTO> m_boards = new List<LeaderboardDTO>();
        private readonly Dictionary<Guid, List<LeaderboardRecordEntry>> m_entries = new Dictionary<Guid, List<LeaderboardRecordEntry>>();

        /// <summary>
        /// Each board's id is drawn from its name, so it stays the same across restarts. The first
        /// board holds the challenge ranking points.
        /// </summary>
        public ServerLeaderboards(IList<string> names)
        {
            foreach (string name in names)
            {
                Guid id;
                using (MD5 md5 = MD5.Create())
                {
                    id = new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(name)));
                }
                m_boards.Add(new LeaderboardDTO { LeaderboardID = id, Name = name, GCID = name, SortOrder = SortOrder.Descending });
                m_entries[id] = new List<LeaderboardRecordEntry>();
            }
        }

        public List<LeaderboardDTO> Boards { get { return m_boards; } }

        public Guid RankedBoard { get { return m_boards[0].LeaderboardID; } }

        public bool Exists(Guid board)
        {
            return m_entries.ContainsKey(board);
        }

        /// <summary>
        /// All entries in rank order with Rank set from 1, one rank per entry: equal values rank by
        /// the earlier entry, then the lower user id.
        /// </summary>
        public List<LeaderboardRecordEntry> Ranked(Guid board)
        {
            List<LeaderboardRecordEntry> entries = m_entries[board];
            bool descending = m_boards.Find(b => b.LeaderboardID == board).SortOrder == SortOrder.Descending;
            entries.Sort((x, y) =>
            {
                int byValue = descending ? y.Value.CompareTo(x.Value) : x.Value.CompareTo(y.Value);
                if (byValue != 0)
                {
                    return byValue;
                }
                int byDate = x.DateEntered.CompareTo(y.DateEntered);
                return byDate != 0 ? byDate : x.UserId.CompareTo(y.UserId);
            });
            for (int i = 0; i < entries.Count; ++i)
            {
                entries[i].Rank = i + 1;
            }
            return entries;
        }

        public LeaderboardRecordEntry Find(Guid board, int userId)
        {
            return Ranked(board).Find(e => e.UserId == userId);
        }

        public int ValueOf(Guid board, int userId)
        {
            LeaderboardRecordEntry entry = m_entries[board].Find(e => e.UserId == userId);
            return entry == null ? 0 : entry.Value;
        }

        /// <summary>
        /// The submitted value replaces the user's earlier one.
        /// </summary>
        public LeaderboardRecordEntry Submit(Guid board, int userId, int value, string metaData)
        {
            LeaderboardRecordEntry entry = m_entries[board].Find(e => e.UserId == userId);
            if (entry == null)
            {
                entry = new LeaderboardRecordEntry { LeaderboardId = board, UserId = userId };
                m_entries[board].Add(entry);
            }
            entry.Value = value;
            entry.MetaData = metaData;
            entry.DateEntered = DateTime.UtcNow;
            return Find(board, userId);
        }
    }
}
