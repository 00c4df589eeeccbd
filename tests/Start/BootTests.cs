/*
 * Tests drive the player through a simulated player loop: each starts the program or builds a
 * loader, advances a set number of frames, then checks logged exceptions, the loaded level name or
 * the chosen battle mechanic. Sharing the PlayerLoop collection keeps xUnit from running them in
 * parallel with other tests in that collection, since they use static state.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests.Start
{
    [Collection("PlayerLoop")]
    public class BootTests
    {
        [Fact]
        public void TheStartBootsThroughDeviceCheckerAndStopsAtTheSigningCheck()
        {
            PlayerLoop.Reset();
            // The callback fills both lists together, so errors[i] and traces[i] always describe
            // the same exception.
            List<string> errors = new List<string>();
            List<string> traces = new List<string>();

            Player.Program.Main(new[] { "10" });
            // Main's log callback is the console; the check goes on failing on the next frames.
            Application.RegisterLogCallback((text, trace, type) => { if (type == LogType.Exception) { errors.Add(text); traces.Add(trace); } });
            PlayerLoop.Run(3);

            // Three frames give three exceptions, so the check fails once per frame.
            Assert.Equal(3, errors.Count);
            Assert.All(errors, e => Assert.StartsWith("NullReferenceException", e));
            Assert.All(traces, t => Assert.Contains("CrackTest.checkSigning", t));
            // DeviceChecker exists but no level has loaded, so the failure comes before any scene
            // load.
            Assert.NotNull(Object.FindObjectOfType(typeof(DeviceChecker)));
            Assert.Equal("", Application.loadedLevelName);
        }

        [Fact]
        public void TheEmptySceneOfTheStartAsksTheJourneyForTheEntryPointAndLoadsTheFrontend()
        {
            PlayerLoop.Reset();
            Player.Program.Main(new[] { "0" });
            // The crack check stops the start before DeviceChecker loads 00-Empty: the test loads it behind the check.
            Application.LoadLevel("00-Empty");
            PlayerLoop.Run(5);

            Assert.Equal("01-FrontEndLoader", Application.loadedLevelName);
        }

        [Fact]
        public void ClickingConcept4InTheMechanicsMenuPicksItsMechanicAndLoadsTheTestScene()
        {
            PlayerLoop.Reset();
            PlayerLoop.RegisterScene("MechanicsMenu", () => new GameObject("MechanicMenu").AddComponent<MechanicMenu>());
            PlayerLoop.RegisterScene("Mechanics_TestScene", () => { });
            PlayerLoop.Build(() => new GameObject("MechanicsLoader").AddComponent<MechanicsLoader>());
            PlayerLoop.Run(2);
            Assert.Equal("MechanicsMenu", Application.loadedLevelName);

            PlayerLoop.ClickButton("Concept 4");
            try
            {
                PlayerLoop.Run(2);
                Assert.Equal(BattleMechanicType.Mechanic_C4, BattleMechanic.MechanicType);
                Assert.Equal("Mechanics_TestScene", Application.loadedLevelName);
            }
            finally
            {
                // MechanicType is static, so finally sets it back even when an assertion fails,
                // keeping it from carrying into later tests.
                BattleMechanic.MechanicType = BattleMechanicType.Mechanic_C7;
            }
        }
    }
}
