/*
 * Writes a received gift as a flat JSON object. Its id, sender (nested through
 * LimitedUserDTOSerializer), sender id and creation date come first, followed by the six
 * GiftDTOBase fields inline. Like GiftDTOSerializer, it repeats the base serializer's field output
 * rather than calling it, so the base keys sit directly beside Id and Sender instead of inside a
 * nested object. GeneratedSerializer reaches this only for objects whose runtime type is exactly
 * GiftDetails.
 */
using System;
using System.Linq;
using System.Text;

using MobileGameServices.DtoModels;

namespace MobileGameServices.Serializer
{
    public static class GiftDetailsSerializer
    {
        public static void Serialize(GiftDetails x, StringBuilder sb, bool embedType)
        {
            if(embedType)
            {
                sb.Append("\"GiftDetails\":");
            }
            if(x == null) 
            {
                sb.Append("null");
                return;
            }
            sb.Append("{"); 
            sb.Append("\"Id\" : ");
            sb.Append(x.Id.ToString());
            sb.Append(",");
            sb.Append("\"Sender\" : ");
            // A null Sender is written as null. SenderId is written separately from its own field,
            // and nothing here compares it with the nested sender.
            LimitedUserDTOSerializer.Serialize(x.Sender,sb,false);
            sb.Append(",");
            sb.Append("\"SenderId\" : ");
            sb.Append(x.SenderId.ToString());
            sb.Append(",");
            sb.Append("\"Created\" : ");
            // Created has no null branch and always appears as a quoted invariant-culture date.
            sb.AppendFormat("\"{0}\"",x.Created.ToString(System.Globalization.CultureInfo.InvariantCulture));
            sb.Append(",");
            sb.Append("\"GiftName\" : ");
            // The casts read each inherited member as declared on GiftDTOBase, matching what
            // GiftDTOBaseSerializer writes.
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
            // Each validity bound is checked on its own, so either, both or neither may be null in
            // the output.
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
