using System;
using UnityEngine;

namespace Elvevik.Social
{
    /// <summary>
    /// Lets the player pick how to share or invite (its buttons send the messages below); the
    /// SocialManager reports the result and closes it. Closing it without a pick is a cancel.
    /// </summary>
    public class SocialPopup : Popup
    {
        private ShareData m_shareData;
        private Action<bool, SocialMethod> m_resultCallback;

        public void SetupPopup(ShareData shareData, Action<bool, SocialMethod> resultCallback)
        {
            m_shareData = shareData;
            m_resultCallback = resultCallback;
        }

        private void OnFacebookClicked(GameObject button)
        {
            MonoSingleton<SocialManager>.Instance.ShareFacebook(m_shareData, m_resultCallback);
        }

        private void OnTwitterClicked(GameObject button)
        {
            MonoSingleton<SocialManager>.Instance.ShareTwitter(m_shareData, m_resultCallback);
        }

        private void OnMailClicked(GameObject button)
        {
            MonoSingleton<SocialManager>.Instance.ShareEmail(m_shareData, m_resultCallback);
        }

        private void OnMessageClicked(GameObject button)
        {
            MonoSingleton<SocialManager>.Instance.ShareIMessage(m_shareData, m_resultCallback);
        }

        private void OnCloseClicked(GameObject button)
        {
            Close();
        }
    }
}
