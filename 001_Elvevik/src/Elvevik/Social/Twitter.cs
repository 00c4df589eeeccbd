using System;
using UnityEngine;

namespace Elvevik.Social
{
    /// <summary>
    /// Tweets through Twitter's web composer, opened with the text filled in; it needs a network
    /// connection but no sign-in. The composer cannot take an attachment, so an image stays out.
    /// </summary>
    public class Twitter : MonoSingleton<Twitter>
    {
        const string c_composerURL = "https://twitter.com/intent/tweet?text=";

        public bool CanTweet
        {
            get { return Application.internetReachability != NetworkReachability.NotReachable; }
        }

        /// <summary>
        /// Opens the composer with the text and link; the callback hears whether it opened.
        /// </summary>
        public void ShowComposer(string text, string url, string imagePath, Action<bool> resultCallback)
        {
            bool opened = CanTweet;
            if (opened)
            {
                string tweet = string.IsNullOrEmpty(url) ? text : text + " " + url;
                Application.OpenURL(c_composerURL + Uri.EscapeDataString(tweet));
            }
            if (resultCallback != null)
            {
                resultCallback(opened);
            }
        }
    }
}
