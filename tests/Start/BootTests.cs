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
            List<string> errors = new List<string>();
            List<string> traces = new List<string>();

            Player.Program.Main(new[] { "10" });
            // Main's log callback is the console; the check goes on failing on the next frames.
            Application.RegisterLogCallback((text, trace, type) => { if (type == LogType.Exception) { errors.Add(text); traces.Add(trace); } });
            PlayerLoop.Run(3);

            Assert.Equal(3, errors.Count);
            Assert.All(errors, e => Assert.StartsWith("NullReferenceException", e));
            Assert.All(traces, t => Assert.Contains("CrackTest.checkSigning", t));
            Assert.NotNull(Object.FindObjectOfType(typeof(DeviceChecker)));
            Assert.Equal("", Application.loadedLevelName);
        }
    }
}
