// Stand-in for Prime31's Facebook (graph requests), written from the game's calls. Nobody is signed in unless a
// test sets accessToken; graph requests answer an error.
using System;
using System.Collections.Generic;

namespace Prime31
{
    public class Facebook
    {
        static readonly Facebook s_instance = new Facebook();

        public string accessToken;

        public static Facebook instance
        {
            get { return s_instance; }
        }

        public void graphRequest(string graphPath, HTTPVerb httpMethod, Action<string, object> completionHandler)
        {
            graphRequest(graphPath, httpMethod, null, completionHandler);
        }

        public void graphRequest(string graphPath, HTTPVerb httpMethod, Dictionary<string, object> parameters, Action<string, object> completionHandler)
        {
            string error = string.IsNullOrEmpty(accessToken) ? "Not signed in to Facebook" : "No connection to Facebook";
            PluginReplies.Post(() => completionHandler?.Invoke(error, null));
        }
    }
}
