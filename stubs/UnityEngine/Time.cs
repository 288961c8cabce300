// Stand-in for UnityEngine.Time (Unity engine): simulated time, advanced only by Engine.Frame (no wall clock);
// real time follows the frames (each adds its frame time) and also passes while the scripts compute: each read of it takes 0.1 ms.
namespace UnityEngine
{
    public static class Time
    {
        internal static double timeD, fixedTimeD;
        internal static bool inFixed;
        static float frameDelta;
        static double realD;

        public static float time => (float)CurrentTime;
        public static float deltaTime => inFixed ? fixedDeltaTime : frameDelta;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime => (float)fixedTimeD;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup => (float)(realD += 1e-4);
        public static float unscaledDeltaTime => frameCount > 0 ? Engine.FrameTime : 0f;

        internal static double CurrentTime => inFixed ? fixedTimeD : timeD;

        internal static void Advance()
        {
            frameCount++;
            frameDelta = Engine.FrameTime * timeScale;
            timeD += frameDelta;
            realD += Engine.FrameTime;
        }

        internal static void Reset()
        {
            timeD = fixedTimeD = 0;
            inFixed = false;
            frameDelta = 0f;
            frameCount = 0;
            realD = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }
}
