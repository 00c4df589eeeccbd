/*
 * Two tests set process-wide state (the thread culture and the Screen and SystemInfo fields), then
 * check formatted text and the quality tier derived from them.
 */
using System.Globalization;
using System.Threading;
using StringExtensions;
using UnityEngine;
using Xunit;

namespace Tests.Unity
{
    [Collection("PlayerLoop")]
    public class DeviceAndTextTests
    {
        [Fact]
        public void GarbageFreeFormatWritesItsArgumentsWithTheirFormats()
        {
            // The invariant culture fixes the decimal point, so N2 gives 2.50 on any machine.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

            Assert.Equal("3 of 2.50 {tanks}", GarbageFreeStringBuilder.Format("{0} of {1:N2} {{tanks}}", 3, 2.5f));
            Assert.Equal("7", GarbageFreeStringBuilder.Format("{0}", 7));
        }

        [Fact]
        public void QualityTierComesFromTheGpuTheCoresAndTheMemory()
        {
            Screen.width = 1280;
            Screen.height = 720;
            SystemInfo.graphicsDeviceName = "Adreno (TM) 320";
            SystemInfo.graphicsMemorySize = 512;
            SystemInfo.processorCount = 4;
            // Set to -1 before each query, because the second query expects the changed core count
            // to show.
            RalletecQualityLevel.m_iQualityLevel = -1;
            Assert.Equal(EQualityLevel.High, RalletecQualityLevel.GetQualityLevel());

            // One core gives no fill rate at all.
            SystemInfo.processorCount = 1;
            RalletecQualityLevel.m_iQualityLevel = -1;
            Assert.Equal(0, RalletecQualityLevel.GetQualityLevelInt());
            // Puts the host's core count back for later tests.
            SystemInfo.processorCount = System.Environment.ProcessorCount;
        }
    }
}
