// Stand-in for the Unity engine: Time over simulated time (the host's frames advance it).
namespace UnityEngine
{
    public static class Time
    {
        static double scaledTime, unscaledTimeValue;
        static float frameDeltaTime, unscaledFrameDeltaTime;
        internal static bool inFixedStep;

        /// <summary>The scaled frame time; inside FixedUpdate it is fixedDeltaTime, as in Unity.</summary>
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDeltaTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static float time { get { return (float)scaledTime; } }
        /// <summary>
        /// This advances only as the host runs frames, unlike Unity, where it follows the real
        /// clock.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)unscaledTimeValue; } }
        public static int frameCount { get; private set; }

        internal static void BeginFrame(float deltaTime)
        {
            frameCount++;
            unscaledFrameDeltaTime = deltaTime;
            frameDeltaTime = deltaTime * timeScale;
            unscaledTimeValue += deltaTime;
            scaledTime += frameDeltaTime;
        }

        internal static void Reset()
        {
            scaledTime = unscaledTimeValue = 0;
            frameDeltaTime = unscaledFrameDeltaTime = 0f;
            inFixedStep = false;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
            frameCount = 0;
        }
    }
}
