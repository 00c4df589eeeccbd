/*
 * Writes the shared gift fields as a JSON object. Name, request data and category are escaped
 * strings or null, the validity window is quoted invariant-culture dates or null, and the gift
 * type is a quoted enum name. GiftDTOSerializer and GiftDetailsSerializer write the same six
 * fields in the same order inline rather than calling this method. Calling it would add its own
 * braces and nest the fields instead of keeping them flat.
 */
using System;
using System.Linq;
using System.Text;

using MobileGameServices.DtoModels;

namespace MobileGameServices.Serializer
{
    public static class GiftDTOBaseSerializer
    {
        public static void Serialize(GiftDTOBase x, StringBuilder sb, bool embedType)
        {
            if(embedType)
            {
                sb.Append("\"GiftDTOBase\":");
            }
            if(x == null) 
            {
                sb.Append("null");
                return;
            }
            sb.Append("{"); 
            sb.Append("\"GiftName\" : ");
            if(x.GiftName != null)
            {
                sb.AppendFormat("\"{0}\"",x.GiftName.Replace("\\","\\\\").Replace("\"","\\\""));
            }
            else
            {
                sb.Append("null");
            }
            sb.Append(",");
            sb.Append("\"RequestData\" : ");
            if(x.RequestData != null)
            {
                // RequestData is written as a quoted string, so JSON text it holds arrives as an
                // escaped string rather than a nested object. For example, {"a":1} becomes
                // "{\"a\":1}".
                sb.AppendFormat("\"{0}\"",x.RequestData.Replace("\\","\\\\").Replace("\"","\\\""));
            }
            else
            {
                sb.Append("null");
            }
            sb.Append(",");
            sb.Append("\"ValidFrom\" : ");
            // Each bound is checked on its own. A null ValidFrom with ValidTo set gives
            // "ValidFrom" : null followed by the quoted end date.
            if(x.ValidFrom != null) 
            { 
                sb.AppendFormat("\"{0}\"",x.ValidFrom.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
            } 
            else 
            { 
                sb.Append("null"); 
            }
            sb.Append(",");
            sb.Append("\"ValidTo\" : ");
            if(x.ValidTo != null) 
            { 
                sb.AppendFormat("\"{0}\"",x.ValidTo.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
            } 
            else 
            { 
                sb.Append("null"); 
            }
            sb.Append(",");
            sb.Append("\"GiftType\" : ");
            // The gift type goes out as its enum member name in quotes, not as a number.
            sb.AppendFormat("\"{0}\"",x.GiftType.ToString());
            sb.Append(",");
            sb.Append("\"Category\" : ");
            if(x.Category != null)
            {
                sb.AppendFormat("\"{0}\"",x.Category.Replace("\\","\\\\").Replace("\"","\\\""));
            }
            else
            {
                sb.Append("null");
            }
            sb.Append("}"); 
         
        }
    }
}
