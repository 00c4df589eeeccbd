// Stand-in for Unity's SystemInfo (UnityEngine): settable state.
namespace UnityEngine
{
    /// <summary>
    /// Settable fixed values here; Unity's are read-only and report the real device.
    /// </summary>
    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get; set; } = "0123456789abcdef";
        public static string deviceModel { get; set; } = "Stand-in Device";
        public static string operatingSystem { get; set; } = "Android OS 4.4";
        public static int processorCount { get; set; } = System.Environment.ProcessorCount;
        public static int graphicsMemorySize { get; set; } = 512;
        public static int graphicsShaderLevel { get; set; } = 30;
        public static string graphicsDeviceName { get; set; } = "Stand-in GPU";
    }
}
