/*
 * Builds the JSON for one page of a leaderboard view: the record list, the leaderboard itself and
 * the paging counters. Records go through the record serializer, which in turn calls the entry and
 * user serializers. A single call can therefore write objects nested several levels deep into the
 * one StringBuilder.
 */
using System.Linq;
using System.Text;
using MobileGameServices.DtoModels;
using MobileGameServices.Serializer;


namespace MobileGameServices.Serializer
{
    public static class LeaderboardViewDTOSerializer
    {
        public static void Serialize(MobileGameServices.DtoModels.LeaderboardViewDTO x, StringBuilder sb, bool embedType)
        {
            if (embedType) sb.Append("\"LeaderboardViewDTO\":");
            if (x == null)
            {
                sb.Append("null");
                return;
            }
            
            sb.Append("{");
            sb.Append("\"Entries\" : ");
            if (x.Entries != null)
            {
                sb.Append("[");
                bool first = true;
                // Each record is written without a type key, with commas between records, so two
                // records give [{...},{...}]. A null item in the list is written as null.
                foreach (var item in x.Entries)
                {
                    if (!first) sb.Append(","); else first = false;
                    LeaderboardRecordSerializer.Serialize(item, sb, false);
                }
                sb.Append("]");
            }
            else
                sb.Append("null");
            sb.Append(",");
            sb.Append("\"Leaderboard\" : ");
            LeaderboardDTOSerializer.Serialize(x.Leaderboard, sb, false);
            sb.Append(",");
            sb.Append("\"Page\" : ");
            // Page, PagesCount, TotalEntriesCount and OnPageIndex are all written as unquoted
            // ToString output.
            sb.Append(x.Page.ToString());
            sb.Append(",");
            sb.Append("\"PagesCount\" : ");
            sb.Append(x.PagesCount.ToString());
            sb.Append(",");
            sb.Append("\"TotalEntriesCount\" : ");
            sb.Append(x.TotalEntriesCount.ToString());
            sb.Append(",");
            sb.Append("\"OnPageIndex\" : ");
            sb.Append(x.OnPageIndex.ToString());
            sb.Append("}");
        }
    }
}
