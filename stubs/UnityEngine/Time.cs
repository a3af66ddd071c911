// Stand-in for UnityEngine: Time. Simulated: each EngineLoop.RunFrame advances unscaled time by
// EngineLoop.FrameTime and scaled time by FrameTime * timeScale (at most maximumDeltaTime); the wall clock
// is never read, so runs repeat exactly. Inside FixedUpdate, time/deltaTime report the fixed step.
namespace UnityEngine
{
    public static class Time
    {
        static double s_Time, s_Unscaled, s_FixedTime, s_FixedAccum;
        static float s_Delta, s_UnscaledDelta, s_TimeScale = 1f, s_FixedDelta = 0.02f;
        static int s_Frame;
        static bool s_InFixed;

        public static float time => s_InFixed ? (float)s_FixedTime : (float)s_Time;
        public static double timeAsDouble => s_InFixed ? s_FixedTime : s_Time;
        public static float deltaTime => s_InFixed ? s_FixedDelta : s_Delta;
        public static float unscaledTime => (float)s_Unscaled;
        public static double unscaledTimeAsDouble => s_Unscaled;
        public static float unscaledDeltaTime => s_UnscaledDelta;
        /// <summary>
        /// In this stub this is the simulated unscaled time, not a reading of the real clock as in
        /// Unity.
        /// </summary>
        public static float realtimeSinceStartup => (float)s_Unscaled;
        public static double realtimeSinceStartupAsDouble => s_Unscaled;
        public static float timeSinceLevelLoad => (float)s_Time;
        public static float fixedTime => (float)s_FixedTime;
        public static float smoothDeltaTime => s_Delta;
        public static int frameCount => s_Frame;
        public static bool inFixedTimeStep => s_InFixed;
        public static float maximumDeltaTime { get; set; } = 1f / 3f;

        public static float fixedDeltaTime
        {
            get => s_FixedDelta;
            set => s_FixedDelta = value > 0.0001f ? value : 0.0001f;
        }

        public static float timeScale
        {
            get => s_TimeScale;
            set
            {
                // This stub refuses only negative or NaN values; Unity also refuses values above
                // 100.
                if (value < 0f || float.IsNaN(value))
                {
                    Debug.LogError("Time.timeScale is out of range. Needs to be between 0 and 100.");
                    return;
                }
                s_TimeScale = value;
            }
        }

        internal static void BeginFrame(float frameTime)
        {
            s_Frame++;
            s_UnscaledDelta = frameTime;
            s_Unscaled += frameTime;
            s_Delta = System.Math.Min(frameTime * s_TimeScale, maximumDeltaTime);
            s_Time += s_Delta;
            s_FixedAccum += s_Delta;
        }

        internal static int TakeFixedSteps()
        {
            int n = 0;
            while (s_FixedAccum >= s_FixedDelta - 1e-7)
            {
                s_FixedAccum -= s_FixedDelta;
                n++;
            }
            return n;
        }

        internal static void BeginFixedStep()
        {
            s_FixedTime += s_FixedDelta;
            s_InFixed = true;
        }

        internal static void EndFixedStep() => s_InFixed = false;
    }
}
