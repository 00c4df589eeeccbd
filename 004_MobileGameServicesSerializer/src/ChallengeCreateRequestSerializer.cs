/*
 * Writes a challenge-creation request as one JSON object into the caller's StringBuilder,
 * appending in place and returning nothing. Keys come out in a fixed order. Enum modes are written
 * as quoted names, the turn count as a bare number, and the ranking category as an escaped string
 * or null. GeneratedSerializer calls it with embedType false, so the output is a bare value. With
 * true, a "ChallengeCreateRequest": key is written first, and the result only fits inside an
 * enclosing object.
 */
using System;
using System.Linq;
using System.Text;

using MobileGameServices.DtoModels;

namespace MobileGameServices.Serializer
{
    public static class ChallengeCreateRequestSerializer
    {
        public static void Serialize(ChallengeCreateRequest x, StringBuilder sb, bool embedType)
        {
            if(embedType)
            {
                sb.Append("\"ChallengeCreateRequest\":");
            }
            // The type key, if requested, has already been written, so a null request still leaves
            // a complete pair such as "ChallengeCreateRequest":null.
            if(x == null) 
            {
                sb.Append("null");
                return;
            }
            sb.Append("{"); 
            sb.Append("\"Participants\" : ");
            if(x.Participants != null)
            {
                sb.Append("[");
                bool first = true;
                foreach(var o in x.Participants) 
                { 
                    // A comma goes before every element but the first, so three elements give
                    // [a,b,c] and an empty collection gives [].
                    if(!first) 
                    { 
                        sb.Append(","); 
                    } 
                    else 
                    { 
                        first = false; 
                    }
                    // Each element is written through its own ToString, with no quotes and no
                    // escaping.
                    sb.Append(o.ToString());
                }
                sb.Append("]");
            }
            else
            {
                sb.Append("null");
            }
            sb.Append(",");
            sb.Append("\"ChallengeTurnMode\" : ");
            // The enum's ToString yields its member name, which is wrapped in quotes so it reads
            // as a JSON string.
            sb.AppendFormat("\"{0}\"",x.ChallengeTurnMode.ToString());
            sb.Append(",");
            sb.Append("\"ChallengeScoringMode\" : ");
            sb.AppendFormat("\"{0}\"",x.ChallengeScoringMode.ToString());
            sb.Append(",");
            sb.Append("\"ScoreSortingMode\" : ");
            sb.AppendFormat("\"{0}\"",x.ScoreSortingMode.ToString());
            sb.Append(",");
            sb.Append("\"NumberOfTurns\" : ");
            sb.Append(x.NumberOfTurns.ToString());
            sb.Append(",");
            sb.Append("\"Duration\" : ");
            if(x.Duration != null) 
            { 
                sb.AppendFormat("\"{0}\"",x.Duration.Value.ToString());
            } 
            else 
            { 
                sb.Append("null"); 
            }
            sb.Append(",");
            sb.Append("\"RankingCategory\" : ");
            if(x.RankingCategory != null)
            {
                // Backslashes are doubled before quotes are escaped. For a"b\c, the first Replace
                // gives a"b\\c and the second gives a\"b\\c. In the reverse order, the backslash
                // added before the quote would itself be doubled, leaving the quote unescaped.
                sb.AppendFormat("\"{0}\"",x.RankingCategory.Replace("\\","\\\\").Replace("\"","\\\""));
            }
            else
            {
                sb.Append("null");
            }
            sb.Append("}"); 
         
        }
    }
}
