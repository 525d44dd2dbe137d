// Part of the stand-in for Unity's engine: the frame clock, advanced only by Engine.Step so runs repeat.
namespace UnityEngine
{
    public static class Time
    {
        internal static double timeD, fixedTimeD, realD;
        internal static bool inFixedStep;

        /// <summary>Seconds of this frame (scaled); inside FixedUpdate, the fixed step.</summary>
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : Engine.FrameSeconds * timeScale; } }
        public static float time { get { return (float)(inFixedStep ? fixedTimeD : timeD); } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get { return (float)fixedTimeD; } }
        /// <summary>Advances by Engine.FrameSeconds a frame, whatever the wall clock does.</summary>
        public static float realtimeSinceStartup { get { return (float)realD; } }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Reset()
        {
            timeD = fixedTimeD = realD = 0;
            inFixedStep = false;
            frameCount = 0;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
        }
    }
}
