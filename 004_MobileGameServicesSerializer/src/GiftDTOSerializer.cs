/*
 * Writes a gift with its receivers as a single flat JSON object. A Receivers array of strings
 * comes first, then the six GiftDTOBase fields in the same order and format GiftDTOBaseSerializer
 * uses. The base fields are written inline because that serializer would open its own braces and
 * produce a nested object instead of adding keys to this one. A change to the base fields' output
 * must therefore be repeated here and in GiftDetailsSerializer to keep the three outputs aligned.
 */
using System;
using System.Linq;
using System.Text;

using MobileGameServices.DtoModels;

namespace MobileGameServices.Serializer
{
    public static class GiftDTOSerializer
    {
        public static void Serialize(GiftDTO x, StringBuilder sb, bool embedType)
        {
            if(embedType)
            {
                sb.Append("\"GiftDTO\":");
            }
            if(x == null) 
            {
                sb.Append("null");
                return;
            }
            sb.Append("{"); 
            sb.Append("\"Receivers\" : ");
            if(x.Receivers != null)
            {
                sb.Append("[");
                bool first = true;
                // A null receiver is written as a bare null inside the array, so ["a",null] is
                // possible. A null Receivers collection writes null in place of the whole array.
                foreach(var o in x.Receivers) 
                { 
                    if(!first) 
                    { 
                        sb.Append(","); 
                    } 
                    else 
                    { 
                        first = false; 
                    }
                    if(o != null)
                    {
                        // Each receiver is escaped the same way as the other strings: backslashes
                        // are doubled first, then quotes get a backslash.
                        sb.AppendFormat("\"{0}\"",o.Replace("\\","\\\\").Replace("\"","\\\""));
                    }
                    else
                    {
                        sb.Append("null");
                    }
                }
                sb.Append("]");
            }
            else
            {
                sb.Append("null");
            }
            sb.Append(",");
            sb.Append("\"GiftName\" : ");
            // The cast reads GiftName as declared on GiftDTOBase, which is the same member
            // GiftDTOBaseSerializer reads for the same object.
            if(((GiftDTOBase)x).GiftName != null)
            {
                sb.AppendFormat("\"{0}\"",((GiftDTOBase)x).GiftName.Replace("\\","\\\\").Replace("\"","\\\""));
            }
            else
            {
                sb.Append("null");
            }
            sb.Append(",");
            sb.Append("\"RequestData\" : ");
            if(((GiftDTOBase)x).RequestData != null)
            {
                sb.AppendFormat("\"{0}\"",((GiftDTOBase)x).RequestData.Replace("\\","\\\\").Replace("\"","\\\""));
            }
            else
            {
                sb.Append("null");
            }
            sb.Append(",");
            sb.Append("\"ValidFrom\" : ");
            // A missing validity bound is written as null; a present one is written as a quoted
            // invariant-culture date.
            if(((GiftDTOBase)x).ValidFrom != null) 
            { 
                sb.AppendFormat("\"{0}\"",((GiftDTOBase)x).ValidFrom.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
            } 
            else 
            { 
                sb.Append("null"); 
            }
            sb.Append(",");
            sb.Append("\"ValidTo\" : ");
            if(((GiftDTOBase)x).ValidTo != null) 
            { 
                sb.AppendFormat("\"{0}\"",((GiftDTOBase)x).ValidTo.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
            } 
            else 
            { 
                sb.Append("null"); 
            }
            sb.Append(",");
            sb.Append("\"GiftType\" : ");
            sb.AppendFormat("\"{0}\"",((GiftDTOBase)x).GiftType.ToString());
            sb.Append(",");
            sb.Append("\"Category\" : ");
            if(((GiftDTOBase)x).Category != null)
            {
                sb.AppendFormat("\"{0}\"",((GiftDTOBase)x).Category.Replace("\\","\\\\").Replace("\"","\\\""));
            }
            else
            {
                sb.Append("null");
            }
            sb.Append("}"); 
         
        }
    }
}
