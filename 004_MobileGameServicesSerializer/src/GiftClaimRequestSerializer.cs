/*
 * Writes a GiftClaimRequest into a caller-supplied StringBuilder as a JSON object. Its only member
 * is the gift id list, which is written as an array or as null.
 */
using System.Linq;
using System.Text;

namespace MobileGameServices.Serializer
{
    public static class GiftClaimRequestSerializer
    {
        public static void Serialize(MobileGameServices.DtoModels.GiftClaimRequest x, StringBuilder sb, bool embedType)
        {
            if (embedType) sb.Append("\"GiftClaimRequest\":");
            if (x == null)
            {
                sb.Append("null");
                return;
            }
            
            sb.Append("{");
            sb.Append("\"m_claimGiftIds\" : ");
            if (x.m_claimGiftIds != null)
            {
                sb.Append("[");
                bool first = true;
                // Ids are written unquoted through ToString, with a comma only between items. Ids
                // 3 and 7 give [3,7], and an empty list gives [].
                foreach (var item in x.m_claimGiftIds)
                {
                    if (!first) sb.Append(","); else first = false;
                    sb.Append(item.ToString());
                }
                sb.Append("]");
            }
            else
                sb.Append("null");
            sb.Append("}");
        }
    }
}
