/*
 * Tests SocialManager's share flow through its picker popup. The constructor builds the frontend
 * camera, a PopupManager with the SocialPopup picker and the Simple popup, the SDFacebook
 * component, and a SocialManager whose data holds one share, victory, with the network reachable.
 * Each test starts a share with Result as its callback, which records every answer in m_results.
 * The Facebook test follows a refused sign-in, the mail test an email composer on a device without
 * SMS, and the last two an unknown share id and an offline Twitter share. Plugin settings and
 * events are static, so tests that change them undo the change in finally blocks.
 */
using System.Collections.Generic;
using Elvevik.Social;
using UnityEngine;
using Xunit;

namespace Tests.Framework
{
    [Collection("PlayerLoop")]
    public class SocialTests
    {
        /// <summary>
        /// Each entry is the success flag and the SocialMethod, e.g. False None, so a test can
        /// check both the answer and how many answers came.
        /// </summary>
        readonly List<string> m_results = new List<string>();
        readonly SocialManager m_social;

        public SocialTests()
        {
            PlayerLoop.Reset();
            // The network is reachable by default so that shares go ahead; the Twitter test
            // switches it off itself.
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            GameObject cameraObject = new GameObject("UICamera");
            cameraObject.AddComponent<Camera>();
            Loader.Add<FrontendManager>(new GameObject("Frontend"), "m_nguiCamera", cameraObject.AddComponent<UICamera>());
            // The Simple popup is how the social code shows errors: the tests check whether one
            // was queued.
            PopupManager.PopupType socialType = new PopupManager.PopupType { ResourceName = "Popups/SocialPopup" };
            Loader.Set(socialType, "m_popupID", "SocialPopup");
            PopupManager.PopupType simpleType = new PopupManager.PopupType { ResourceName = "Popups/Simple" };
            Loader.Set(simpleType, "m_popupID", "Simple");
            Loader.Add<PopupManager>(new GameObject("Popups"),
                "m_popupBackgroundPrefab", ((GameObject)Resources.Load("Popups/Backdrop", typeof(GameObject))).AddComponent<UIWidget>().gameObject,
                "m_popupTypes", new List<PopupManager.PopupType> { socialType, simpleType });
            ((GameObject)Resources.Load("Popups/SocialPopup", typeof(GameObject))).AddComponent<SocialPopup>();
            ((GameObject)Resources.Load("Popups/Simple", typeof(GameObject))).AddComponent<Popup>();
            Loader.Add<SDFacebook>(new GameObject("Facebook"));

            SocialManagerData data = ScriptableObject.CreateInstance<SocialManagerData>();
            // The share's Facebook header and body are text ids, and victory is the id that Share
            // and ShareTwitter are called with.
            data.Shares.Add(new ShareData { ID = "victory", FacebookHeader = "id_share_title", FacebookBody = "id_share_body" });
            m_social = Loader.Add<SocialManager>(new GameObject("Social"), "m_shareData", data);
            PlayerLoop.Frame();
        }

        void Result(bool success, SocialMethod method) { m_results.Add(success + " " + method); }

        [Fact]
        public void AFacebookShareWhileNotSignedInAsksTheSignInAndPaysNothing()
        {
            // SocialManager is a MonoSingleton, and the component built in the constructor is its
            // Instance.
            Assert.Same(m_social, MonoSingleton<SocialManager>.Instance);
            List<string> events = new List<string>();
            m_social.OnShareResult += (success, method, share) => events.Add(success + " " + share.ID);
            int refusals = 0;
            // The counter is added alongside the game's own handler for the static
            // loginFailedEvent and removed in finally, because a static delegate would otherwise
            // keep it into later tests.
            System.Action<Prime31.P31Error> refused = error => ++refusals;
            Prime31.FacebookManager.loginFailedEvent += refused;
            try
            {
                m_social.Share("victory", Result);
                SocialPopup picker = Object.FindObjectOfType<SocialPopup>();
                Assert.True(picker.gameObject.activeSelf);

                // Facebook is picked: the Android sign-in is asked, answers not signed in, and the
                // session leaves LoggingIn; nothing is shared, so no success reaches a reward.
                picker.SendMessage("OnFacebookClicked", picker.gameObject);
                // Five frames give the sign-in answer time to arrive: one refusal, and the private
                // session state is back to NoSession, not left in LoggingIn.
                PlayerLoop.Run(5);
                Assert.Equal(1, refusals);
                // m_sessionState is private, so it is read by name; the enum's ToString gives the
                // state's name.
                Assert.Equal("NoSession", Loader.Get<object>(SDFacebook.Instance, "m_sessionState").ToString());
                Assert.False(SDFacebook.Instance.IsLoggedIn);
                Assert.Empty(m_results);

                // Closing the picker without a share answers the callback once with False and
                // None, and raises OnShareResult with the share; the picker is gone one frame
                // later.
                picker.SendMessage("OnCloseClicked", picker.gameObject);
                Assert.Equal(new[] { "False None" }, m_results);
                Assert.Equal(new[] { "False victory" }, events);
                PlayerLoop.Frame();
                Assert.Null(Object.FindObjectOfType<SocialPopup>());
            }
            finally { Prime31.FacebookManager.loginFailedEvent -= refused; }
        }

        [Fact]
        public void AMailShareOnADeviceWithMailButNoSmsOpensTheComposerWithoutAnErrorPopup()
        {
            // The composer's availability is a static setting; it is put back in finally together
            // with the finish listener so the next test sees neither.
            EtceteraAndroid.emailComposerAvailable = true;
            try
            {
                m_social.Share("victory", Result);
                SocialPopup picker = Object.FindObjectOfType<SocialPopup>();

                // Mail is picked: no error popup; the composer opens and, once sent, the share
                // reports a Mail success and the picker closes.
                picker.SendMessage("OnMailClicked", picker.gameObject);
                Assert.False(PopupManager.Instance.IsPopupAlreadyQueued("Simple"));
                // Raising the finish event directly stands for the composer reporting a sent mail,
                // which ends the share with a Mail success.
                EtceteraAndroidManager.promptFinishedWithTextEvent("Sent");
                Assert.Equal(new[] { "True Mail" }, m_results);
                PlayerLoop.Frame();
                Assert.Null(Object.FindObjectOfType<SocialPopup>());
            }
            finally
            {
                EtceteraAndroid.emailComposerAvailable = false;
                EtceteraAndroidManager.promptFinishedWithTextEvent = null;
            }
        }

        [Fact]
        public void AnUnknownShareIdAnswersAtOnceWithoutAPicker()
        {
            // An unknown id answers the callback at once with False and None, and no picker is
            // made.
            m_social.Share("no_such_share", Result);
            Assert.Equal(new[] { "False None" }, m_results);
            Assert.Null(Object.FindObjectOfType<SocialPopup>());
        }

        [Fact]
        public void ATwitterShareOfflineShowsTheNetworkErrorAndReportsNothing()
        {
            // Offline, ShareTwitter queues the Simple error popup and never calls the callback.
            Application.internetReachability = NetworkReachability.NotReachable;
            m_social.ShareTwitter("victory", Result);
            Assert.True(PopupManager.Instance.IsPopupAlreadyQueued("Simple"));
            Assert.Empty(m_results);
        }
    }
}
