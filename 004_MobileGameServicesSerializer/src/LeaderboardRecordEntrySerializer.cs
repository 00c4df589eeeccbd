/*
 * Serializes a LeaderboardRecordEntry into JSON text on a shared StringBuilder. Other serializers
 * here call it with embedType false to nest the entry under their own Entry key.
 */
using System;
using System.Linq;
using System.Text;
using System.Globalization;

namespace MobileGameServices.Serializer
{
    public static class LeaderboardRecordEntrySerializer
    {
        public static void Serialize(MobileGameServices.DtoModels.LeaderboardRecordEntry x, StringBuilder sb, bool embedType)
        {
            if (embedType) sb.Append("\"LeaderboardRecordEntry\":");
            if (x == null)
            {
                sb.Append("null");
                return;
            }
            
            sb.Append("{");
            sb.Append("\"LeaderboardId\" : ");
            // LeaderboardId is quoted, while UserId, Value and Rank that follow are written as
            // unquoted ToString output.
            sb.AppendFormat("\"{0}\"", x.LeaderboardId.ToString());
            sb.Append(",");
            sb.Append("\"UserId\" : ");
            sb.Append(x.UserId.ToString());
            sb.Append(",");
            sb.Append("\"Value\" : ");
            sb.Append(x.Value.ToString());
            sb.Append(",");
            sb.Append("\"Rank\" : ");
            sb.Append(x.Rank.ToString());
            sb.Append(",");
            sb.Append("\"DateEntered\" : ");
            // The date is formatted with the invariant culture and quoted, so its text does not
            // change with regional settings. MetaData is then escaped like the other strings, or
            // written as null.
            sb.AppendFormat("\"{0}\"", x.DateEntered.ToString(CultureInfo.InvariantCulture));
            sb.Append(",");
            sb.Append("\"MetaData\" : ");
            if (x.MetaData != null)
                sb.AppendFormat("\"{0}\"", x.MetaData.Replace("\\", "\\\\").Replace("\"", "\\\""));
            else
                sb.Append("null");
            sb.Append("}");
        }
    }
}
