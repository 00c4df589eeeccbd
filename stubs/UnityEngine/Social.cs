// Stand-in for Unity's Social API (UnityEngine, UnityEngine.SocialPlatforms): the local user is not signed in.
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        Texture2D image { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        sealed class LocalUser : ILocalUser
        {
            public string userName { get { return ""; } }
            public Texture2D image { get { return null; } }
            /// <summary>
            /// Always false in this stub, while Unity's local user turns true once Authenticate
            /// succeeds.
            /// </summary>
            public bool authenticated { get { return false; } }
        }

        public static ILocalUser localUser { get; } = new LocalUser();
    }
}
