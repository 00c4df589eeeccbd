/*
 * Appends a GiftSendResponse to the caller's StringBuilder as a JSON object holding an id, a
 * receiver string and a notified flag. A null response is written as the literal null.
 */
using System;
using System.Linq;
using System.Text;

namespace MobileGameServices.Serializer
{
    public static class GiftSendResponseSerializer
    {
        public static void Serialize(MobileGameServices.DtoModels.GiftSendResponse x, StringBuilder sb, bool embedType)
        {
            if (embedType) sb.Append("\"GiftSendResponse\":");
            if (x == null)
            {
                sb.Append("null");
                return;
            }
            
            sb.Append("{");
            sb.Append("\"Id\" : ");
            sb.Append(x.Id.ToString());
            sb.Append(",");
            sb.Append("\"Receiver\" : ");
            // Backslashes are doubled before quotes are escaped, so a receiver a"b comes out as
            // a\"b. If the two Replace calls were swapped, the backslash added for the quote would
            // be doubled too, and the quote would close the string.
            if (x.Receiver != null)
                sb.AppendFormat("\"{0}\"", x.Receiver.Replace("\\", "\\\\").Replace("\"", "\\\""));
            else
                sb.Append("null");
            sb.Append(",");
            sb.Append("\"Notified\" : ");
            sb.Append(x.Notified ? "true" : "false");
            sb.Append("}");
        }
    }
}
