// Stand-in for Unity's Random (UnityEngine), written from the game's calls.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random s_rng = new System.Random();

        public static int seed { set { s_rng = new System.Random(value); } }

        public static int Range(int min, int max) { return max > min ? min + s_rng.Next(max - min) : min; }
        public static float Range(float min, float max) { return min + (float)s_rng.NextDouble() * (max - min); }
    }
}
