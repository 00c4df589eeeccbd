/*
 * Writes a challenge result as a JSON object made of the challenge id, the turns array, the result
 * as a quoted enum name, the winners as full participant objects and the rank change as a nested
 * object. The turns and winners arrays use the same comma-before-all-but-first loop. Each loop has
 * its own first flag scoped to its block, so the two arrays are separated independently. Every
 * nested serializer is called with embedType false and appends into the same StringBuilder.
 */
using System.Linq;
using System.Text;

using MobileGameServices.DtoModels;

namespace MobileGameServices.Serializer
{
    public static class ChallengeResultDTOSerializer
    {
        public static void Serialize(ChallengeResultDTO x, StringBuilder sb, bool embedType)
        {
            if(embedType)
            {
                sb.Append("\"ChallengeResultDTO\":");
            }
            if(x == null) 
            {
                sb.Append("null");
                return;
            }
            sb.Append("{"); 
            sb.Append("\"ChallengeId\" : ");
            sb.Append(x.ChallengeId.ToString());
            sb.Append(",");
            sb.Append("\"Turns\" : ");
            if(x.Turns != null)
            {
                sb.Append("[");
                bool first = true;
                // A null turn inside the collection is written as null by
                // ChallengeTurnDTOSerializer.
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
            sb.Append("\"Result\" : ");
            sb.AppendFormat("\"{0}\"",x.Result.ToString());
            sb.Append(",");
            sb.Append("\"Winners\" : ");
            if(x.Winners != null)
            {
                sb.Append("[");
                bool first = true;
                // Each winner is a full participant object, so it brings along its user, turns and
                // rank change as well.
                foreach(var o in x.Winners) 
                { 
                    if(!first) 
                    { 
                        sb.Append(","); 
                    } 
                    else 
                    { 
                        first = false; 
                    }
                    ChallengeParticipantDTOSerializer.Serialize(o,sb,false);
                }
                sb.Append("]");
            }
            else
            {
                sb.Append("null");
            }
            sb.Append(",");
            sb.Append("\"RankChange\" : ");
            // A null RankChange is written as null by PlayerRankChangeSerializer.
            PlayerRankChangeSerializer.Serialize(x.RankChange,sb,false);
            sb.Append("}"); 
         
        }
    }
}
