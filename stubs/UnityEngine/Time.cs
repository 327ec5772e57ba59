// Stand-in for the Unity engine (UnityEngine): Time. Game time is advanced by the frame loop (EngineHost.Step),
// never by the wall clock.
namespace UnityEngine
{
    /// <summary>
    /// Holds frame timing values that only the frame loop changes. Unlike Unity,
    /// realtimeSinceStartup returns the unscaled frame time rather than the real clock, so it
    /// stands still between steps.
    /// </summary>
    public static class Time
    {
        static float s_TimeScale = 1f;

        internal static float s_DeltaTime;
        internal static float s_UnscaledDeltaTime;
        internal static float s_Time;
        internal static float s_UnscaledTime;
        internal static float s_FixedTime;
        internal static bool s_InFixedStep;
        internal static int s_FrameCount;
        internal static float s_SmoothDeltaTime;

        public static float deltaTime
        {
            get { return s_InFixedStep ? fixedDeltaTime : s_DeltaTime; }
        }

        public static float unscaledDeltaTime
        {
            get { return s_UnscaledDeltaTime; }
        }

        public static float smoothDeltaTime
        {
            get { return s_SmoothDeltaTime; }
        }

        public static float time
        {
            get { return s_InFixedStep ? s_FixedTime : s_Time; }
        }

        public static float unscaledTime
        {
            get { return s_UnscaledTime; }
        }

        public static float realtimeSinceStartup
        {
            get { return s_UnscaledTime; }
        }

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float maximumDeltaTime { get; set; } = 0.3333333f;

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }

        internal static void Reset()
        {
            s_TimeScale = 1f;
            s_DeltaTime = s_UnscaledDeltaTime = s_Time = s_UnscaledTime = s_FixedTime = s_SmoothDeltaTime = 0f;
            s_InFixedStep = false;
            s_FrameCount = 0;
            fixedDeltaTime = 0.02f;
        }
    }
}
