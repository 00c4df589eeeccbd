// Stand-in for PlayHaven's PlayHavenManager, written from the game's calls: the scene's PlayHaven object, with
// nothing pending to cancel.
using UnityEngine;

namespace PlayHaven
{
    public class PlayHavenManager : MonoBehaviour
    {
        static PlayHavenManager s_instance;

        public static PlayHavenManager instance
        {
            get { return s_instance; }
        }

        void Awake()
        {
            s_instance = this;
        }

        public void CancelAllPendingRequests()
        {
        }
    }
}
