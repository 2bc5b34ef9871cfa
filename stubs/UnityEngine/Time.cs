// Stand-in for Unity 4's Time: the clock that Host.Step advances (scaled and unscaled), frame count, fixed step.
namespace UnityEngine
{
    public sealed class Time
    {
        static float s_Time, s_DeltaTime, s_UnscaledTime, s_UnscaledDeltaTime, s_FixedTime;
        static float s_FixedDeltaTime = 0.02f, s_TimeScale = 1f;
        static int s_FrameCount;
        internal static bool inFixedStep;

        // Inside FixedUpdate, time and deltaTime are those of the physics step, as in Unity.
        public static float time { get { return inFixedStep ? s_FixedTime : s_Time; } }
        public static float deltaTime { get { return inFixedStep ? s_FixedDeltaTime : s_DeltaTime; } }
        public static float fixedDeltaTime { get { return s_FixedDeltaTime; } set { s_FixedDeltaTime = value; } }
        public static float timeScale
        {
            get { return s_TimeScale; }
            set { if (value < 0f) throw new System.ArgumentException("Time.timeScale can't be negative"); s_TimeScale = value; }
        }
        public static int frameCount { get { return s_FrameCount; } }
        public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
        // The host's clock: unscaled time since the last Host.Reset (deterministic).
        public static float realtimeSinceStartup { get { return s_UnscaledTime; } }

        internal static void BeginFrame(float unscaledDelta)
        {
            s_FrameCount++;
            s_UnscaledDeltaTime = unscaledDelta;
            s_UnscaledTime += unscaledDelta;
            s_DeltaTime = unscaledDelta * s_TimeScale;
            s_Time += s_DeltaTime;
        }

        internal static void FixedStep() { s_FixedTime += s_FixedDeltaTime; }

        internal static void Reset()
        {
            s_Time = s_DeltaTime = s_UnscaledTime = s_UnscaledDeltaTime = s_FixedTime = 0f;
            s_FixedDeltaTime = 0.02f;
            s_TimeScale = 1f;
            s_FrameCount = 0;
            inFixedStep = false;
        }
    }
}
