/*
 * Writes a LeaderboardRecord as a JSON object that pairs an entry with its user. Each part is
 * passed to its own serializer, which writes into the same StringBuilder.
 */
using System.Linq;
using System.Text;

namespace MobileGameServices.Serializer
{
    public static class LeaderboardRecordSerializer
    {
        public static void Serialize(MobileGameServices.DtoModels.LeaderboardRecord x, StringBuilder sb, bool embedType)
        {
            if (embedType) sb.Append("\"LeaderboardRecord\":");
            if (x == null)
            {
                sb.Append("null");
                return;
            }
            
            sb.Append("{");
            sb.Append("\"Entry\" : ");
            // Both nested calls pass embedType false, so each value follows its key directly. A
            // null Entry or User is written as null.
            LeaderboardRecordEntrySerializer.Serialize(x.Entry, sb, false);
            sb.Append(",");
            sb.Append("\"User\" : ");
            UserDTOSerializer.Serialize(x.User, sb, false);
            sb.Append("}");
        }
    }
}
