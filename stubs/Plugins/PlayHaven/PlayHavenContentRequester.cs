// Stand-in for PlayHaven's PlayHavenContentRequester, written from the game's calls: asks for the content of a
// placement. PlayHaven has none to give, so nothing is shown and no reward is given.
using UnityEngine;

namespace PlayHaven
{
    public class PlayHavenContentRequester : MonoBehaviour
    {
        static int s_lastRequestId;

        public string placement = string.Empty;

        public int RequestId { get; private set; }

        public void Request()
        {
            RequestId = ++s_lastRequestId;
        }
    }
}
