// Stand-in for Prime31's FacebookManager, written from the game's calls: Facebook's answers. They are plain
// delegates so that a test can raise one (e.g. sessionOpenedEvent) itself.
using System;

namespace Prime31
{
    public static class FacebookManager
    {
        public static Action sessionOpenedEvent;
        public static Action preLoginSucceededEvent;
        public static Action<P31Error> loginFailedEvent;
        public static Action<string> dialogCompletedWithUrlEvent;
        public static Action<P31Error> dialogFailedEvent;
        public static Action reauthorizationSucceededEvent;
        public static Action<P31Error> reauthorizationFailedEvent;
    }
}
