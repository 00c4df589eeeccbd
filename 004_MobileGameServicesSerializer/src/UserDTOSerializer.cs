/*
 * Produces the JSON object for a full UserDTO: creation date, nested game data, a gift-request
 * flag, and the same identity members the limited user serializer writes. The nested game data
 * goes to the user game serializer, and this serializer is itself called by the leaderboard record
 * serializer. The member order is fixed, and a null user gives null.
 */
using System;
using System.Linq;
using System.Text;
using System.Globalization;
using MobileGameServices.DtoModels;
using MobileGameServices.Serializer;


namespace MobileGameServices.Serializer
{
    public static class UserDTOSerializer
    {
        public static void Serialize(MobileGameServices.DtoModels.UserDTO x, StringBuilder sb, bool embedType)
        {
            if (embedType) sb.Append("\"UserDTO\":");
            if (x == null)
            {
                sb.Append("null");
                return;
            }
            
            sb.Append("{");
            sb.Append("\"DateCreated\" : ");
            // DateCreated is formatted with the invariant culture and quoted, the same way entry
            // dates are written.
            sb.AppendFormat("\"{0}\"", x.DateCreated.ToString(CultureInfo.InvariantCulture));
            sb.Append(",");
            sb.Append("\"GameData\" : ");
            // GameData is nested without a type key, and a null value gives null.
            UserGameDTOSerializer.Serialize(x.GameData, sb, false);
            sb.Append(",");
            sb.Append("\"RequestedGifts\" : ");
            // The flag is written as a lowercase JSON literal, not as the capitalised text that
            // bool ToString would give.
            sb.Append(x.RequestedGifts ? "true" : "false");
            sb.Append(",");
            sb.Append("\"Id\" : ");
            sb.Append(x.Id.ToString());
            sb.Append(",");
            sb.Append("\"FacebookID\" : ");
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
            // As in the limited user serializer, PlatformType closes the object as a quoted
            // ToString value.
            sb.AppendFormat("\"{0}\"", x.PlatformType.ToString());
            sb.Append("}");
        }
    }
}
