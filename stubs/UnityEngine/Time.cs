// Stand-in for Unity (UnityEngine): Time, advanced by the frame loop.
namespace UnityEngine
{
    public static class Time
    {
        internal static float levelLoadTime;

        public static float time { get; private set; }

        public static float deltaTime { get; private set; }

        public static float unscaledTime { get; private set; }

        public static float unscaledDeltaTime { get; private set; }

        public static float realtimeSinceStartup => unscaledTime;

        /// <summary>
        /// Unlike Unity, which smooths deltaTime over recent frames, this returns it as is.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;

        public static float timeSinceLevelLoad => time - levelLoadTime;

        public static float timeScale { get; set; } = 1f;

        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            unscaledTime += dt;
            time += deltaTime;
            frameCount++;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = levelLoadTime = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }
}
