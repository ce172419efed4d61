// Engine stand-in (UnityEngine): Time, advanced by the host's frames.
namespace UnityEngine
{
    public sealed class Time
    {
        internal static double s_Time, s_TimeSinceLevelLoad, s_RealTime;
        internal static float s_DeltaTime, s_UnscaledDeltaTime;
        internal static bool s_InFixedStep;
        static float s_TimeScale = 1f;
        static float s_FixedDeltaTime = 0.02f;
        static int s_FrameCount;

        /// <summary>Frame time x timeScale; inside FixedUpdate it reads fixedDeltaTime, like Unity.</summary>
        public static float deltaTime { get { return s_InFixedStep ? s_FixedDeltaTime : s_DeltaTime; } }
        /// <summary>Frame time, whatever the timeScale.</summary>
        public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
        public static float fixedDeltaTime { get { return s_FixedDeltaTime; } set { s_FixedDeltaTime = value; } }
        public static float time { get { return (float)s_Time; } }
        public static float timeSinceLevelLoad { get { return (float)s_TimeSinceLevelLoad; } }
        public static float realtimeSinceStartup { get { return (float)s_RealTime; } }
        public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = value < 0f ? 0f : value; } }
        public static int frameCount { get { return s_FrameCount; } }

        /// <summary>
        /// Time moves only when the host calls Advance with a frame time. Even realtimeSinceStartup
        /// adds up those given times, unlike Unity, where it follows the real clock.
        /// </summary>
        internal static void Advance(float dt)
        {
            s_UnscaledDeltaTime = dt;
            s_DeltaTime = dt * s_TimeScale;
            s_Time += s_DeltaTime;
            s_TimeSinceLevelLoad += s_DeltaTime;
            s_RealTime += dt;
            s_FrameCount++;
        }

        internal static void Reset()
        {
            s_Time = s_TimeSinceLevelLoad = s_RealTime = 0;
            s_DeltaTime = s_UnscaledDeltaTime = 0f;
            s_InFixedStep = false;
            s_TimeScale = 1f;
            s_FixedDeltaTime = 0.02f;
            s_FrameCount = 0;
        }
    }
}
