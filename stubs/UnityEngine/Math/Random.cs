// Stand-in for the Unity engine: Random over System.Random.
namespace UnityEngine
{
    /// <summary>
    /// value comes from NextDouble, so it is never exactly 1, unlike Unity's inclusive 0 to 1
    /// range.
    /// </summary>
    public static class Random
    {
        static System.Random generator = new System.Random();

        public static void InitState(int seed) { generator = new System.Random(seed); }

        public static float value { get { return (float)generator.NextDouble(); } }

        public static int Range(int min, int max) { return min < max ? generator.Next(min, max) : min; }

        public static float Range(float min, float max) { return min + (max - min) * (float)(generator.Next(0, 16777217) / 16777216.0); }
    }
}
