// Stand-in for Unity's UnityEngine.Time: a fixed frame step (UnityEngine.Host.Player.DeltaTime) scaled by timeScale;
// inside FixedUpdate deltaTime and time give the fixed step's values, as in Unity.
namespace UnityEngine
{
    public static class Time
    {
        internal static double timeD, unscaledTimeD, fixedTimeD;
        internal static float delta, unscaledDelta, fixedDelta = 0.02f, scale = 1f;
        internal static int frames;
        internal static bool inFixedStep;

        public static float deltaTime => inFixedStep ? fixedDelta : delta;
        public static float unscaledDeltaTime => inFixedStep ? fixedDelta : unscaledDelta;
        public static float time => (float)(inFixedStep ? fixedTimeD : timeD);
        public static float fixedDeltaTime { get => fixedDelta; set => fixedDelta = value; }
        public static float timeScale { get => scale; set => scale = value < 0f ? 0f : value; }
        public static int frameCount => frames;

        internal static double timeAsDouble => inFixedStep ? fixedTimeD : timeD;

        internal static void Reset()
        {
            timeD = unscaledTimeD = fixedTimeD = 0;
            delta = unscaledDelta = 0f; fixedDelta = 0.02f; scale = 1f;
            frames = 0;
            inFixedStep = false;
        }
    }
}
