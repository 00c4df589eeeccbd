/*
 * Tests the journey system through its scene components. The first test presses and releases a
 * drop-crumb button and follows the crumb counts into the saved prefs. It then builds a fresh
 * Journey with the same id, as a new launch would, and checks that the counts load back and keep
 * growing. The second test wires a JourneyItem so that dropping one crumb completes the intro
 * journey. It checks the manager's started and completed events, the next journey taking over, a
 * JourneyButton enabling its button and the completion flag in the prefs.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests.Framework
{
    [Collection("PlayerLoop")]
    public class JourneyTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test starts with a reset player loop
        /// and no saved journey or crumb values left by an earlier one.
        /// </summary>
        public JourneyTests()
        {
            PlayerLoop.Reset();
            PlayerPrefs.DeleteAll();
        }

        /// <summary>
        /// The journey's fields are private, so they are set by name as the inspector would set
        /// them; every journey made here is set as the active journey, and after is the journey
        /// whose completion starts this one in OnJourneyComplete mode.
        /// </summary>
        static Journey MakeJourney(string id, Journey.JourneyStartMode mode, Journey after = null)
        {
            Journey journey = ScriptableObject.CreateInstance<Journey>();
            Loader.Set(journey, "m_id", id);
            Loader.Set(journey, "m_startMode", mode);
            Loader.Set(journey, "m_startOnCompletionOf", after);
            Loader.Set(journey, "m_setAsActiveJourney", true);
            return journey;
        }

        static JourneyBreadcrumb MakeCrumb(string name, bool persist)
        {
            JourneyBreadcrumb crumb = ScriptableObject.CreateInstance<JourneyBreadcrumb>();
            crumb.name = name;
            crumb.Persist = persist;
            return crumb;
        }

        [Fact]
        public void TouchingADropCrumbDropsAndRemovesItsCrumbAndTheCountOutlivesARestart()
        {
            Journey journey = MakeJourney("first_steps", Journey.JourneyStartMode.GameStart);
            JourneyBreadcrumb crumb = MakeCrumb("garage_crumb", true);
            JourneyBreadcrumb shopCrumb = MakeCrumb("shop_crumb", true);
            Loader.Add<JourneyManager>(new GameObject("Journeys"), "m_journeys", new List<Journey> { journey });
            GameObject button = new GameObject("GarageButton");
            Loader.Add<JourneyDropCrumb>(button, "m_journeys", new List<Journey> { journey }, "m_breadcrumbs", new List<JourneyBreadcrumb> { crumb, shopCrumb });
            // One frame lets the new components start before the first press.
            PlayerLoop.Frame();

            // The button lists both crumbs, so every press counts for each of them. A press adds
            // one and a release takes one away, and the value is written to the prefs at once: 1
            // after this press, 0 after the release, under the key first_steps_cv_0 for the garage
            // crumb.
            button.SendMessage("OnPress", true);
            Assert.Equal(1, journey.GetCrumbValue(crumb));
            Assert.Equal(1, SDDPrefs.GetInt("first_steps_cv_0", -1));

            button.SendMessage("OnPress", false);
            Assert.Equal(0, journey.GetCrumbValue(crumb));
            Assert.Equal(0, SDDPrefs.GetInt("first_steps_cv_0", -1));

            // Two presses with no release leave both counts at 2, which is what the reload below
            // expects.
            button.SendMessage("OnPress", true);
            button.SendMessage("OnPress", true);

            // Next launch: the saved journey comes back live with its crumb count.
            PlayerLoop.Reset();
            // A new Journey object with the same id has no counts of its own; Load reads them back
            // from the prefs and answers true.
            Journey reloaded = MakeJourney("first_steps", Journey.JourneyStartMode.GameStart);
            Assert.True(reloaded.Load());
            Assert.Equal(2, reloaded.GetCrumbValue(crumb));

            // That launch visits only the garage crumb; the shop crumb's saved count is kept.
            Loader.Add<JourneyManager>(new GameObject("Journeys"), "m_journeys", new List<Journey> { reloaded });
            GameObject garageOnly = new GameObject("GarageButton");
            // Only the garage crumb is listed this time, so the next press raises it from 2 to 3
            // and leaves the shop crumb's saved 2 alone.
            Loader.Add<JourneyDropCrumb>(garageOnly, "m_journeys", new List<Journey> { reloaded }, "m_breadcrumbs", new List<JourneyBreadcrumb> { crumb });
            PlayerLoop.Frame();
            garageOnly.SendMessage("OnPress", true);
            // Loading again after the press shows that the new count reached the prefs, and that
            // saving one crumb did not clear the other.
            Assert.True(reloaded.Load());
            Assert.Equal(3, reloaded.GetCrumbValue(crumb));
            Assert.Equal(2, reloaded.GetCrumbValue(shopCrumb));
        }

        [Fact]
        public void ADroppedCrumbRunsTheStepThatCompletesTheJourneyAndTheNextOneStarts()
        {
            Journey intro = MakeJourney("intro", Journey.JourneyStartMode.GameStart);
            Journey garage = MakeJourney("garage", Journey.JourneyStartMode.OnJourneyComplete, intro);
            JourneyBreadcrumb crumb = MakeCrumb("intro_done", false);

            // The root stays inactive while the item and the manager are added and their fields
            // are set, so their start-up is held back until it is switched on with every field in
            // place.
            GameObject root = new GameObject("Journeys");
            root.SetActive(false);
            // The item ties the intro journey to the crumb and, through m_completesJourney, ends
            // that journey when the crumb is dropped.
            Loader.Add<JourneyItem>(new GameObject("FinishIntro") { transform = { parent = root.transform } },
                "m_journey", intro, "m_crumb", crumb, "m_completesJourney", true);
            JourneyManager manager = Loader.Add<JourneyManager>(root, "m_journeys", new List<Journey> { intro, garage });
            List<string> events = new List<string>();
            // Both events append to one list, so the assertion below checks their order as well as
            // their count.
            manager.OnJourneyComplete += j => events.Add("complete " + j.ID);
            manager.OnJourneyStarted += j => events.Add("start " + j.ID);

            GameObject button = new GameObject("GarageButton");
            Loader.Add<UIButtonDisable>(button);
            Loader.Add<JourneyButton>(button, "m_enableOnJourney", garage);
            root.SetActive(true);
            PlayerLoop.Frame();
            // After one frame only intro (GameStart) has started; garage waits for intro's
            // completion, so the button that needs garage is still disabled.
            Assert.Same(intro, manager.ActiveJourney);
            Assert.False(button.GetComponent<UIButtonDisable>().Enabled);

            // Nothing waits for a frame after the drop: completing intro, starting garage,
            // enabling the button and saving intro_completed as 1 all happen within this call.
            manager.DropBreadcrumb(crumb);

            Assert.Equal(new[] { "start intro", "complete intro", "start garage" }, events);
            Assert.True(intro.IsCompleted);
            Assert.Same(garage, manager.ActiveJourney);
            Assert.True(button.GetComponent<UIButtonDisable>().Enabled);
            Assert.Equal(1, SDDPrefs.GetInt("intro_completed", 0));
        }
    }
}
