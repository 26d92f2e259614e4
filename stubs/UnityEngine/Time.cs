// Stand-in for UnityEngine.Time: each frame is 1/60 s of game time, scaled by timeScale. The real-time
// clock is also game time, so that runs repeat.
namespace UnityEngine
{
    public static class Time
    {
        public const float FrameSeconds = 1f / 60f;
        public static float timeScale { get; set; } = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = FrameSeconds;
            deltaTime = FrameSeconds * timeScale;
            time += deltaTime;
            unscaledTime += FrameSeconds;
            realtimeSinceStartup += FrameSeconds;
        }

        internal static void ResetClock()
        {
            timeScale = 1f;
            deltaTime = unscaledDeltaTime = time = unscaledTime = realtimeSinceStartup = 0;
            frameCount = 0;
        }
    }
}
