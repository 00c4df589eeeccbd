/*
 * Writes a UserGameDTO as a JSON object with an installed flag and a game data string. It is the
 * innermost step when a full user is serialized.
 */
using System;
using System.Linq;
using System.Text;

namespace MobileGameServices.Serializer
{
    public static class UserGameDTOSerializer
    {
        public static void Serialize(MobileGameServices.DtoModels.UserGameDTO x, StringBuilder sb, bool embedType)
        {
            if (embedType) sb.Append("\"UserGameDTO\":");
            if (x == null)
            {
                sb.Append("null");
                return;
            }
            
            sb.Append("{");
            sb.Append("\"Installed\" : ");
            sb.Append(x.Installed ? "true" : "false");
            sb.Append(",");
            sb.Append("\"GameData\" : ");
            // Whatever text GameData holds is emitted as one quoted string value, with backslashes
            // and quotes escaped.
            if (x.GameData != null)
                sb.AppendFormat("\"{0}\"", x.GameData.Replace("\\", "\\\\").Replace("\"", "\\\""));
            else
                sb.Append("null");
            sb.Append("}");
        }
    }
}
