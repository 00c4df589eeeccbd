/*
 * Writes a rank change as a JSON object with Delta and ResultScore. The participant and result
 * serializers nest it under their RankChange key.
 */
using System.Linq;
using System.Text;

using MobileGameServices.DtoModels;

namespace MobileGameServices.Serializer
{
    public static class PlayerRankChangeSerializer
    {
        public static void Serialize(PlayerRankChange x, StringBuilder sb, bool embedType)
        {
            if(embedType)
            {
                sb.Append("\"PlayerRankChange\":");
            }
            if(x == null) 
            {
                sb.Append("null");
                return;
            }
            sb.Append("{"); 
            sb.Append("\"Delta\" : ");
            // Both values are appended unquoted through ToString, so they appear as JSON numbers
            // rather than strings.
            sb.Append(x.Delta.ToString());
            sb.Append(",");
            sb.Append("\"ResultScore\" : ");
            sb.Append(x.ResultScore.ToString());
            sb.Append("}"); 
         
        }
    }
}
