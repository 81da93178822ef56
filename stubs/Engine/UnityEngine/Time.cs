// Stand-in for UnityEngine.Time: simulated time, 1/30 s a frame, with no sleeping.
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// Advances only with simulated frames, unlike Unity, where it follows the real clock.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }
        public static double realtimeSinceStartupAsDouble { get { return realtimeSinceStartup; } }
        public static float timeSinceLevelLoad { get { return time; } }
        public static float deltaTime { get { return frameCount == 0 ? 0f : Runtime.FrameTime * timeScale; } }
        public static float unscaledDeltaTime { get { return frameCount == 0 ? 0f : Runtime.FrameTime; } }
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get { return time; } }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        public static float maximumDeltaTime { get; set; } = 0.3333333f;

        internal static void Advance()
        {
            frameCount++;
            time += Runtime.FrameTime * timeScale;
            unscaledTime += Runtime.FrameTime;
            realtimeSinceStartup += Runtime.FrameTime;
        }
    }
}
