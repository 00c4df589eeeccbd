/*
 * Appends a LeaderboardDTO as a JSON object with four members in a fixed order, and a null DTO
 * becomes the literal null. When embedType is true, the type name is written first as a key, so
 * the object can sit inside an enclosing one.
 */
using System;
using System.Linq;
using System.Text;

namespace MobileGameServices.Serializer
{
    public static class LeaderboardDTOSerializer
    {
        public static void Serialize(MobileGameServices.DtoModels.LeaderboardDTO x, StringBuilder sb, bool embedType)
        {
            if (embedType) sb.Append("\"LeaderboardDTO\":");
            if (x == null)
            {
                sb.Append("null");
                return;
            }
            
            sb.Append("{");
            sb.Append("\"LeaderboardID\" : ");
            // The id goes through ToString and is wrapped in quotes, so it is emitted as a JSON
            // string rather than a bare value.
            sb.AppendFormat("\"{0}\"", x.LeaderboardID.ToString());
            sb.Append(",");
            sb.Append("\"Name\" : ");
            if (x.Name != null)
                sb.AppendFormat("\"{0}\"", x.Name.Replace("\\", "\\\\").Replace("\"", "\\\""));
            else
                sb.Append("null");
            sb.Append(",");
            sb.Append("\"GCID\" : ");
            if (x.GCID != null)
                sb.AppendFormat("\"{0}\"", x.GCID.Replace("\\", "\\\\").Replace("\"", "\\\""));
            else
                sb.Append("null");
            sb.Append(",");
            sb.Append("\"SortOrder\" : ");
            // SortOrder is quoted the same way, so its ToString text always appears as a string
            // value.
            sb.AppendFormat("\"{0}\"", x.SortOrder.ToString());
            sb.Append("}");
        }
    }
}
