/*
 * Emits a LeaderboardPostResponse as a JSON object on the shared StringBuilder. The GCID string
 * comes first, then two boolean flags, then a nested record entry.
 */
using System;
using System.Linq;
using System.Text;

namespace MobileGameServices.Serializer
{
    public static class LeaderboardPostResponseSerializer
    {
        public static void Serialize(MobileGameServices.DtoModels.LeaderboardPostResponse x, StringBuilder sb, bool embedType)
        {
            if (embedType) sb.Append("\"LeaderboardPostResponse\":");
            if (x == null)
            {
                sb.Append("null");
                return;
            }
            
            sb.Append("{");
            sb.Append("\"LeaderboardGCID\" : ");
            if (x.LeaderboardGCID != null)
                sb.AppendFormat("\"{0}\"", x.LeaderboardGCID.Replace("\\", "\\\\").Replace("\"", "\\\""));
            else
                sb.Append("null");
            sb.Append(",");
            sb.Append("\"Status\" : ");
            // Booleans are written as the lowercase JSON literals true and false, not through
            // ToString, which would give True and False.
            sb.Append(x.Status ? "true" : "false");
            sb.Append(",");
            sb.Append("\"FacebookUpdated\" : ");
            sb.Append(x.FacebookUpdated ? "true" : "false");
            sb.Append(",");
            sb.Append("\"Entry\" : ");
            // The entry serializer is called with embedType false, so the entry appears as a bare
            // object right after the key. A null Entry is written as null.
            LeaderboardRecordEntrySerializer.Serialize(x.Entry, sb, false);
            sb.Append("}");
        }
    }
}
