/*
 * Serializes a LimitedUserDTO as a JSON object with an id, FacebookID, GCID, DisplayName,
 * AvatarURL and PlatformType. The members are appended in a fixed order with commas between them.
 * FacebookID, GCID, DisplayName and AvatarURL are each either escaped and quoted or written as
 * null, and a null DTO gives null.
 */
using System;
using System.Linq;
using System.Text;

namespace MobileGameServices.Serializer
{
    public static class LimitedUserDTOSerializer
    {
        public static void Serialize(MobileGameServices.DtoModels.LimitedUserDTO x, StringBuilder sb, bool embedType)
        {
            if (embedType) sb.Append("\"LimitedUserDTO\":");
            if (x == null)
            {
                sb.Append("null");
                return;
            }
            
            sb.Append("{");
            sb.Append("\"Id\" : ");
            sb.Append(x.Id.ToString());
            sb.Append(",");
            sb.Append("\"FacebookID\" : ");
            // Backslashes and double quotes are escaped before quoting, so a value a\b is emitted
            // as a\\b inside the quotes.
            if (x.FacebookID != null)
                sb.AppendFormat("\"{0}\"", x.FacebookID.Replace("\\", "\\\\").Replace("\"", "\\\""));
            else
                sb.Append("null");
            sb.Append(",");
            sb.Append("\"GCID\" : ");
            if (x.GCID != null)
                sb.AppendFormat("\"{0}\"", x.GCID.Replace("\\", "\\\\").Replace("\"", "\\\""));
            else
                sb.Append("null");
            sb.Append(",");
            sb.Append("\"DisplayName\" : ");
            if (x.DisplayName != null)
                sb.AppendFormat("\"{0}\"", x.DisplayName.Replace("\\", "\\\\").Replace("\"", "\\\""));
            else
                sb.Append("null");
            sb.Append(",");
            sb.Append("\"AvatarURL\" : ");
            if (x.AvatarURL != null)
                sb.AppendFormat("\"{0}\"", x.AvatarURL.Replace("\\", "\\\\").Replace("\"", "\\\""));
            else
                sb.Append("null");
            sb.Append(",");
            sb.Append("\"PlatformType\" : ");
            // PlatformType is quoted after ToString, so it is always written as a JSON string.
            sb.AppendFormat("\"{0}\"", x.PlatformType.ToString());
            sb.Append("}");
        }
    }
}
