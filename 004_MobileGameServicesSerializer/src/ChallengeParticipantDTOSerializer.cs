/*
 * Writes one challenge participant as a JSON object. The user is nested through
 * LimitedUserDTOSerializer and the turns are written as an array of ChallengeTurnDTOSerializer
 * objects. Scores and rank are bare numbers, state and result are quoted enum names, and the rank
 * change is nested through PlayerRankChangeSerializer. ChallengeDTOSerializer and
 * ChallengeResultDTOSerializer call it for each participant or winner with embedType false.
 */
using System.Linq;
using System.Text;

using MobileGameServices.DtoModels;

namespace MobileGameServices.Serializer
{
    public static class ChallengeParticipantDTOSerializer
    {
        public static void Serialize(ChallengeParticipantDTO x, StringBuilder sb, bool embedType)
        {
            if(embedType)
            {
                sb.Append("\"ChallengeParticipantDTO\":");
            }
            if(x == null) 
            {
                sb.Append("null");
                return;
            }
            sb.Append("{"); 
            sb.Append("\"User\" : ");
            LimitedUserDTOSerializer.Serialize(x.User,sb,false);
            sb.Append(",");
            sb.Append("\"UserId\" : ");
            sb.Append(x.UserId.ToString());
            sb.Append(",");
            sb.Append("\"Turns\" : ");
            if(x.Turns != null)
            {
                sb.Append("[");
                bool first = true;
                // A null Turns collection writes null and an empty one writes []. A null turn
                // inside the collection becomes null through the turn serializer.
                foreach(var o in x.Turns) 
                { 
                    if(!first) 
                    { 
                        sb.Append(","); 
                    } 
                    else 
                    { 
                        first = false; 
                    }
                    ChallengeTurnDTOSerializer.Serialize(o,sb,false);
                }
                sb.Append("]");
            }
            else
            {
                sb.Append("null");
            }
            sb.Append(",");
            sb.Append("\"CurrentScore\" : ");
            // CurrentScore, ResultRank and ResultScore are appended unquoted through ToString, so
            // they appear as JSON numbers.
            sb.Append(x.CurrentScore.ToString());
            sb.Append(",");
            sb.Append("\"State\" : ");
            sb.AppendFormat("\"{0}\"",x.State.ToString());
            sb.Append(",");
            sb.Append("\"Result\" : ");
            sb.AppendFormat("\"{0}\"",x.Result.ToString());
            sb.Append(",");
            sb.Append("\"ResultRank\" : ");
            sb.Append(x.ResultRank.ToString());
            sb.Append(",");
            sb.Append("\"ResultScore\" : ");
            sb.Append(x.ResultScore.ToString());
            sb.Append(",");
            sb.Append("\"RankChange\" : ");
            // A null RankChange writes null; otherwise a nested object with Delta and ResultScore
            // closes the participant.
            PlayerRankChangeSerializer.Serialize(x.RankChange,sb,false);
            sb.Append("}"); 
         
        }
    }
}
