/*
 * Checks the rules that the frontend, text, preferences and back-key modules keep. These are
 * screen history and navigation, lookup and formatting of localised strings, rejecting stored
 * preferences that have been edited, and sorting popups into back-key states. TestScreen records
 * every lifecycle call in one static list, which the constructor clears along with the player loop
 * and PlayerPrefs, so each test sees only its own calls and values.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests.Framework
{
    // A frontend screen as the game writes them (Options, TermsOfService): shown and hidden by its own object.
    public class TestScreen : MonoBehaviour, IFrontendScreen
    {
        /// <summary>
        /// The list is static, so it is shared by every screen instance, and its order gives the
        /// sequence of calls across screens.
        /// </summary>
        public static readonly List<string> Calls = new List<string>();
        public void EnableScreen(IScreenSetupParams setupParams) { gameObject.SetActive(true); Calls.Add("enable " + name); }
        public void EnterScreen() { Calls.Add("enter " + name); }
        public void ExitScreen() { Calls.Add("exit " + name); }
        public void DisableScreen() { gameObject.SetActive(false); Calls.Add("disable " + name); }
        public void PlayEnterAnimation() { }
        public void PlayExitAnimation() { }
    }

    [Collection("PlayerLoop")]
    public class FrameworkRuleTests
    {
        /// <summary>
        /// Deleting all PlayerPrefs keeps values written by an earlier test out of the SecurePrefs
        /// checks.
        /// </summary>
        public FrameworkRuleTests() { PlayerLoop.Reset(); PlayerPrefs.DeleteAll(); TestScreen.Calls.Clear(); }

        [Fact]
        public void FrontendHistoryGoesBackThroughTheScreensVisited()
        {
            GameObject root = new GameObject("Frontend");
            foreach (string id in new[] { "MainMenu", "Garage", "Store" })
                new GameObject(id).AddComponent<TestScreen>().transform.parent = root.transform;
            FrontendManager frontend = root.AddComponent<FrontendManager>();
            PlayerLoop.Frame();
            Assert.Equal("MainMenu", frontend.CurrentScreen.name);

            frontend.Goto("Garage");
            // While the transition runs, Navigating is true and UIActive is false.
            Assert.True(frontend.Navigating);
            Assert.False(frontend.UIActive);
            PlayerLoop.Run(10);   // the exit transition runs on real time
            Assert.Equal("Garage", frontend.CurrentScreen.name);
            // The old screen is fully exited and disabled before the new screen is enabled and
            // entered.
            Assert.Equal(new[] { "enable MainMenu", "enter MainMenu", "exit MainMenu", "disable MainMenu", "enable Garage", "enter Garage" }, TestScreen.Calls);

            frontend.SetHistory("MainMenu", "Store");
            // JumpTo moves to Garage without going through a transition, on top of the history
            // that was just set.
            frontend.JumpTo("Garage");
            frontend.GoBack();
            PlayerLoop.Run(10);
            Assert.Equal("Store", frontend.CurrentScreen.name);
            // Going back also deactivates the screen that was left.
            Assert.False(frontend.transform.Find("Garage").gameObject.activeSelf);
            frontend.GoBack();
            PlayerLoop.Run(10);
            Assert.Equal("MainMenu", frontend.CurrentScreen.name);
            // Going back pops the history until only MainMenu is left, so HasHistory reads false.
            Assert.False(frontend.HasHistory);

            frontend.GoBack();
            frontend.Goto("NoSuchScreen");
            // Going back with an empty history, or going to an id that has no screen, leaves the
            // current screen as it is.
            Assert.Equal("MainMenu", frontend.CurrentScreen.name);
        }

        [Fact]
        public void LocalisedTextComesFromTheStringsFileAndAMissingIdAnswersItself()
        {
            Assert.Equal("No network connection is available.", Localiser.Instance.GetString("id_network_not_available"));
            // An id that is not in the strings file comes back as itself.
            Assert.Equal("id_not_written", Localiser.Instance.GetString("id_not_written"));
            // A string that is not an id is used as a format, with the arguments filling {0} and
            // {1}.
            Assert.Equal("3 x Gold", Localiser.Instance.GetString("{0} x {1}", 3, "Gold"));
        }

        [Fact]
        public void SecurePrefsReadAnEditedValueAsTheDefault()
        {
            SecurePrefs.SetInt("num_store_views", 4);
            Assert.Equal(4, SecurePrefs.GetInt("num_store_views", 0));
            string stored = PlayerPrefs.GetString("num_store_views", "");
            // Changing the first character of the stored text stands for a value edited outside
            // SecurePrefs.
            PlayerPrefs.SetString("num_store_views", "40" + stored.Substring(1));
            // The edited value fails SecurePrefs' own check, so the read returns the default of 0.
            Assert.Equal(0, SecurePrefs.GetInt("num_store_views", 0));
            // A key that was never written reads as null.
            Assert.Null(SecurePrefs.GetKey<string>("never_set"));
        }

        [Fact]
        public void APopupWithABackKeyStateOfItsOwnTakesItOthersCountAsPlainPopups()
        {
            BackKeyEnums.setPopUpState("PauseRestart", true);
            // PauseRestart has its own popUpState value, so it is stored as that value.
            Assert.Equal(popUpState.PauseRestart, BackKeyEnums.m_popUpState);
            BackKeyEnums.setPopUpState("VIPPopup", true);
            // VIPPopup has no popUpState value of its own, so it counts as a plain popup, while
            // the menu state records VIPPopup.
            Assert.Equal(popUpState.isInPopUpState, BackKeyEnums.m_popUpState);
            Assert.Equal(menuState.VIPPopup, BackKeyEnums.m_menuState);
        }
    }
}
