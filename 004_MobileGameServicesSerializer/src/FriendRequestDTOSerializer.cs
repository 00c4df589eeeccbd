/*
 * Writes a friend request as a JSON object. Both user ids are bare numbers, the owner and target
 * users are nested through LimitedUserDTOSerializer, the state is a quoted enum name and the
 * update time is a quoted invariant-culture date.
 */
using System.Linq;
using System.Text;

using MobileGameServices.DtoModels;

namespace MobileGameServices.Serializer
{
    public static class FriendRequestDTOSerializer
    {
        public static void Serialize(FriendRequestDTO x, StringBuilder sb, bool embedType)
        {
            if(embedType)
            {
                sb.Append("\"FriendRequestDTO\":");
            }
            if(x == null) 
            {
                sb.Append("null");
                return;
            }
            sb.Append("{"); 
            sb.Append("\"OwnerId\" : ");
            sb.Append(x.OwnerId.ToString());
            sb.Append(",");
            sb.Append("\"Owner\" : ");
            // A null Owner or TargetUser is written as null by the nested serializer, while the
            // matching id is still written from its own field.
            LimitedUserDTOSerializer.Serialize(x.Owner,sb,false);
            sb.Append(",");
            sb.Append("\"TargetUserId\" : ");
            sb.Append(x.TargetUserId.ToString());
            sb.Append(",");
            sb.Append("\"TargetUser\" : ");
            LimitedUserDTOSerializer.Serialize(x.TargetUser,sb,false);
            sb.Append(",");
            sb.Append("\"State\" : ");
            sb.AppendFormat("\"{0}\"",x.State.ToString());
            sb.Append(",");
            sb.Append("\"UpdateTime\" : ");
            // UpdateTime is read directly, with no null branch, so it always appears as a quoted
            // date.
            sb.AppendFormat("\"{0}\"",x.UpdateTime.ToString(System.Globalization.CultureInfo.InvariantCulture));
            sb.Append("}"); 
         
        }
    }
}
