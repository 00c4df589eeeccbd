/*
 * Writes one turn as a JSON object holding its score, escaped metadata string, best-turn flag and
 * submission time.
 */
using System;
using System.Linq;
using System.Text;

using MobileGameServices.DtoModels;

namespace MobileGameServices.Serializer
{
    public static class ChallengeTurnDTOSerializer
    {
        public static void Serialize(ChallengeTurnDTO x, StringBuilder sb, bool embedType)
        {
            if(embedType)
            {
                sb.Append("\"ChallengeTurnDTO\":");
            }
            if(x == null) 
            {
                sb.Append("null");
                return;
            }
            sb.Append("{"); 
            sb.Append("\"Score\" : ");
            sb.Append(x.Score.ToString());
            sb.Append(",");
            sb.Append("\"MetaData\" : ");
            if(x.MetaData != null)
            {
                // The metadata is embedded as a quoted string with only backslashes and quotes
                // escaped. Backslashes go first so the escapes added for quotes aren't doubled.
                sb.AppendFormat("\"{0}\"",x.MetaData.Replace("\\","\\\\").Replace("\"","\\\""));
            }
            else
            {
                sb.Append("null");
            }
            sb.Append(",");
            sb.Append("\"BestTurn\" : ");
            // The literals true and false are written because bool.ToString gives True and False,
            // which JSON doesn't accept.
            sb.Append(x.BestTurn ? "true" : "false");
            sb.Append(",");
            sb.Append("\"SubmissionTimestamp\" : ");
            // SubmissionTimestamp has no null branch and is formatted with the invariant culture.
            sb.AppendFormat("\"{0}\"",x.SubmissionTimestamp.ToString(System.Globalization.CultureInfo.InvariantCulture));
            sb.Append("}"); 
         
        }
    }
}
