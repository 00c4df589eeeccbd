/*
 * Writes a full challenge record as one JSON object. The creator is nested through
 * LimitedUserDTOSerializer and each participant through ChallengeParticipantDTOSerializer, which
 * in turn nests turns and rank changes. Nested calls pass embedType false, so each child lands as
 * a plain value after its key rather than adding its own type key. The same StringBuilder is
 * passed down the whole call chain, so each child's text appears in place between the parent's
 * keys. Ids and the turn count are bare numbers, states are quoted enum names, and dates are
 * quoted invariant-culture text.
 */
using System;
using System.Linq;
using System.Text;

using MobileGameServices.DtoModels;

namespace MobileGameServices.Serializer
{
    public static class ChallengeDTOSerializer
    {
        public static void Serialize(ChallengeDTO x, StringBuilder sb, bool embedType)
        {
            if(embedType)
            {
                sb.Append("\"ChallengeDTO\":");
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
            sb.Append("\"Creator\" : ");
            // A null creator is written as null by the nested serializer itself, so no check is
            // needed here.
            LimitedUserDTOSerializer.Serialize(x.Creator,sb,false);
            sb.Append(",");
            sb.Append("\"CreatorId\" : ");
            sb.Append(x.CreatorId.ToString());
            sb.Append(",");
            sb.Append("\"Participants\" : ");
            if(x.Participants != null)
            {
                sb.Append("[");
                bool first = true;
                // The comma goes before every participant but the first, so two participants give
                // [{...},{...}].
                foreach(var o in x.Participants) 
                { 
                    if(!first) 
                    { 
                        sb.Append(","); 
                    } 
                    else 
                    { 
                        first = false; 
                    }
                    // Every entry, including a null one, is handed to the participant serializer,
                    // which writes null for a missing participant.
                    ChallengeParticipantDTOSerializer.Serialize(o,sb,false);
                }
                sb.Append("]");
            }
            else
            {
                sb.Append("null");
            }
            sb.Append(",");
            sb.Append("\"ChallengeTurnMode\" : ");
            sb.AppendFormat("\"{0}\"",x.ChallengeTurnMode.ToString());
            sb.Append(",");
            sb.Append("\"ChallengeScoringMode\" : ");
            sb.AppendFormat("\"{0}\"",x.ChallengeScoringMode.ToString());
            sb.Append(",");
            sb.Append("\"ChallengeScoreSortingMode\" : ");
            sb.AppendFormat("\"{0}\"",x.ChallengeScoreSortingMode.ToString());
            sb.Append(",");
            sb.Append("\"NumberOfTurns\" : ");
            sb.Append(x.NumberOfTurns.ToString());
            sb.Append(",");
            sb.Append("\"CurrentState\" : ");
            sb.AppendFormat("\"{0}\"",x.CurrentState.ToString());
            sb.Append(",");
            sb.Append("\"ResultState\" : ");
            sb.AppendFormat("\"{0}\"",x.ResultState.ToString());
            sb.Append(",");
            sb.Append("\"ExpiryDate\" : ");
            if(x.ExpiryDate != null) 
            { 
                // The invariant culture keeps the date text the same whatever the regional
                // settings of the running machine.
                sb.AppendFormat("\"{0}\"",x.ExpiryDate.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
            } 
            else 
            { 
                sb.Append("null"); 
            }
            sb.Append(",");
            sb.Append("\"RankingCategory\" : ");
            if(x.RankingCategory != null)
            {
                // Backslashes are doubled before quotes are escaped, so the backslash added in
                // front of each quote isn't doubled again.
                sb.AppendFormat("\"{0}\"",x.RankingCategory.Replace("\\","\\\\").Replace("\"","\\\""));
            }
            else
            {
                sb.Append("null");
            }
            sb.Append(",");
            sb.Append("\"UpdateTime\" : ");
            if(x.UpdateTime != null) 
            { 
                sb.AppendFormat("\"{0}\"",x.UpdateTime.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
            } 
            else 
            { 
                sb.Append("null"); 
            }
            sb.Append(",");
            sb.Append("\"CreationTime\" : ");
            sb.AppendFormat("\"{0}\"",x.CreationTime.ToString(System.Globalization.CultureInfo.InvariantCulture));
            // CreationTime is read directly rather than through .Value, so it is always written as
            // a quoted date and never as null.
            sb.Append("}"); 
         
        }
    }
}
