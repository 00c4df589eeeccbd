/*
 * Tests PopupManager's queue, the game pause, the backdrop fade, the back-key menu state and the
 * analytics it sends. The constructor builds a small frontend: a UI camera known to the
 * FrontendManager, and a PopupManager with a backdrop prefab and two popup types. Alert keeps the
 * default pause flag and Note is set not to pause. A RecordingLogger is added to
 * AnalyticsManager's static logger list for each test and removed in Dispose. Tests create popups
 * by id, run frames so that the queue moves, and check what is shown, the Time.timeScale, the menu
 * state and the logged events.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests.Framework
{
    // Records what the analytics manager sends, as an analytics SDK's logger would receive it.
    class RecordingLogger : AnalyticsManager.IEventLogger
    {
        /// <summary>
        /// Each call adds one entry, so the list holds the events in the order they were sent.
        /// </summary>
        public readonly List<string> Events = new List<string>();
        /// <summary>
        /// The JSON overload records only the event name.
        /// </summary>
        public void LogEvent(string eventTypeName, string eventJson) { Events.Add(eventTypeName); }
        /// <summary>
        /// The dictionary overload appends its values after a colon, so the popup-viewed event for
        /// Alert is recorded as GAME_PopupViewed:Alert.
        /// </summary>
        public void LogEvent(string eventTypeName, Dictionary<string, string> parameters)
        {
            Events.Add(eventTypeName + ":" + string.Join(",", parameters.Values));
        }
    }

    [Collection("PlayerLoop")]
    public class PopupTests : System.IDisposable
    {
        readonly RecordingLogger m_logger = new RecordingLogger();
        readonly Camera m_uiCamera;
        readonly PopupManager m_popups;

        /// <summary>
        /// BackKeyEnums keeps its state in static fields, so it is set back here for each test, and
        /// onMainMenu_Screen is the state the popups must restore once they all close.
        /// </summary>
        public PopupTests()
        {
            PlayerLoop.Reset();
            BackKeyEnums.m_prevPopMenu = menuState.NONE;
            BackKeyEnums.m_IsPopupActive = false;
            BackKeyEnums.m_menuState = menuState.onMainMenu_Screen;
            // The logger list is static; Dispose removes this logger so that later tests' events
            // do not reach it.
            AnalyticsManager.EventLoggers.Add(m_logger);

            // The frontend scene: the NGUI camera the frontend manager knows, and the popup manager.
            GameObject cameraObject = new GameObject("UICamera");
            m_uiCamera = cameraObject.AddComponent<Camera>();
            UICamera ui = cameraObject.AddComponent<UICamera>();
            Loader.Add<FrontendManager>(new GameObject("Frontend"), "m_nguiCamera", ui);
            m_popups = Loader.Add<PopupManager>(new GameObject("Popups"),
                "m_popupBackgroundPrefab", Prefab<UIWidget>("Popups/Backdrop").gameObject,
                "m_popupTypes", new List<PopupManager.PopupType> { Type("Alert", "Popups/Alert"), Type("Note", "Popups/Note") });
            // Prefab puts a Popup on the Alert asset with its default pause setting; Note's
            // m_doesPauseGame is false, which is why it does not stop time in the tests.
            Prefab<Popup>("Popups/Alert");
            Loader.Set(Prefab<Popup>("Popups/Note"), "m_doesPauseGame", false);
            PlayerLoop.Frame();
        }

        public void Dispose() { AnalyticsManager.EventLoggers.Remove(m_logger); }

        // The project's prefab asset, as the bundle loader finds it, with its component.
        static T Prefab<T>(string path) where T : Component
        {
            // GetComponent comes before AddComponent, so asking twice for the same asset reuses
            // the component instead of adding a second one.
            GameObject prefab = (GameObject)Resources.Load(path, typeof(GameObject));
            return prefab.GetComponent<T>() ?? prefab.AddComponent<T>();
        }

        /// <summary>
        /// The popup id is a private field set by name, while ResourceName is a public property
        /// naming the asset that Prefab loads.
        /// </summary>
        static PopupManager.PopupType Type(string id, string resource)
        {
            PopupManager.PopupType type = new PopupManager.PopupType();
            Loader.Set(type, "m_popupID", id);
            type.ResourceName = resource;
            return type;
        }

        [Fact]
        public void PopupsQueueShowOneAtATimePauseTheGameAndCloseBackToNormal()
        {
            // CreatePopUpMessage hands the popup back at once, but inactive: it only queues it,
            // and the queue shows it on the next frame.
            Popup pause = m_popups.CreatePopUpMessage("Alert");
            Popup note = m_popups.CreatePopUpMessage("Note");
            Assert.False(pause.gameObject.activeSelf);

            // One frame shows only the first popup, parented under the UI camera. Alert pauses the
            // game (timeScale 0) and Note stays queued, and the back key now sees POP_SCREEN.
            PlayerLoop.Frame();
            Assert.True(pause.gameObject.activeSelf);
            Assert.Same(m_uiCamera.transform, pause.transform.parent);
            Assert.Equal(0f, Time.timeScale);
            Assert.False(note.gameObject.activeSelf);
            Assert.True(m_popups.IsPopupAlreadyQueued("Note"));
            Assert.Equal(menuState.POP_SCREEN, BackKeyEnums.m_menuState);

            // The backdrop fades in on real time while the game is paused.
            PlayerLoop.Run(10);
            Assert.Equal(0.75f, m_popups.CurrentBGCol.a, 3);

            // Closing the pausing popup restores timeScale 1 at once; Note shows on the next frame
            // and, since it does not pause, time stays at 1.
            pause.Close();
            Assert.Equal(1f, Time.timeScale);
            PlayerLoop.Frame();
            Assert.True(note.gameObject.activeSelf);
            Assert.Equal(1f, Time.timeScale);

            note.Close();
            // After the last popup closes and 10 frames pass, the backdrop has faded to 0, the
            // manager is inactive and the menu state is back to its value from before the first
            // popup; one analytics event was sent for each popup that was shown.
            PlayerLoop.Run(10);
            Assert.False(m_popups.Active);
            Assert.Equal(0f, m_popups.CurrentBGCol.a);
            Assert.Equal(menuState.onMainMenu_Screen, BackKeyEnums.m_menuState);
            Assert.Equal(new[] { "GAME_PopupViewed:Alert", "GAME_PopupViewed:Note" }, m_logger.Events);
        }

        [Fact]
        public void APopupShownOnTopOfAPausingOneHandsBackAndTheGameResumesAfterBoth()
        {
            Popup pause = m_popups.CreatePopUpMessage("Alert");
            PlayerLoop.Frame();
            // The second argument shows this popup at once on top of the one already shown, which
            // is hidden rather than closed.
            Popup top = m_popups.CreatePopUpMessage("Alert", true);
            Assert.True(top.gameObject.activeSelf);
            Assert.False(pause.gameObject.activeSelf);

            // Closing the top popup brings back the hidden one on the next frame; time stays
            // paused until that one closes too, and then it is 1 again.
            top.Close();
            PlayerLoop.Frame();
            Assert.True(pause.gameObject.activeSelf);
            pause.Close();
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void ClosingAQueuedPopupLeavesTheTimeScaleAndClosingAllWithNoneShownDoesNothing()
        {
            // Before any popup was shown, a queued one closed leaves the game running.
            m_popups.CreatePopUpMessage("Note").Close();
            Assert.Equal(1f, Time.timeScale);

            Popup pause = m_popups.CreatePopUpMessage("Alert");
            Popup queued = m_popups.CreatePopUpMessage("Note");
            PlayerLoop.Frame();
            // Closing a queued Note while Alert is shown keeps the pause that Alert set.
            queued.Close();
            Assert.Equal(0f, Time.timeScale);

            // Closing all popups lifts the pause and empties the manager; the second call, with
            // nothing left, must not throw.
            m_popups.CloseAllPopupMessages();
            Assert.Equal(1f, Time.timeScale);
            Assert.False(m_popups.Active);
            m_popups.CloseAllPopupMessages();
        }

        [Fact]
        public void AnUnknownPopupIdGivesNoPopup()
        {
            // An id that is not among the popup types gives null and queues nothing, so the next
            // frame shows no popup.
            Assert.Null(m_popups.CreatePopUpMessage("NoSuchPopup"));
            PlayerLoop.Frame();
            Assert.False(m_popups.Active);
        }
    }
}
