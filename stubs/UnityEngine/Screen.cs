// Stand-in for Unity's Screen (UnityEngine): settable state, a phone screen by default.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static float dpi { get; set; } = 320f;
    }
}
