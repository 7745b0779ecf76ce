// Stand-in for UnityEngine.Time (the Unity engine is not rebuilt here): a simulated clock that
// EngineLoop.Step advances by the frame time it is given, scaled by timeScale.
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Equal to deltaTime here; Unity smooths it.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get { return time; } }
        public static float timeSinceLevelLoad { get { return time - s_LevelLoadTime; } }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;

        static float s_LevelLoadTime;

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            // Unlike Unity, deltaTime is not clamped to maximumDeltaTime, so a long frame passes
            // through whole.
            deltaTime = dt * timeScale;
            unscaledTime += dt;
            realtimeSinceStartup += dt;
            time += deltaTime;
        }

        internal static void MarkLevelLoad()
        {
            s_LevelLoadTime = time;
        }

        internal static void ResetClock()
        {
            time = unscaledTime = deltaTime = unscaledDeltaTime = realtimeSinceStartup = 0f;
            frameCount = 0;
            timeScale = 1f;
            s_LevelLoadTime = 0f;
        }
    }
}
