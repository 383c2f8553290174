// Stands in for UnityEngine.Time: the frame clock, advanced by EngineHost.Step.
namespace UnityEngine
{
    public static class Time
    {
        private static float msTimeScale = 1f;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get { return msTimeScale; }
            set { msTimeScale = value < 0f ? 0f : value; }
        }

        internal static void BeginFrame(float dt)
        {
            deltaTime = dt * msTimeScale;
        }

        internal static void EndFrame()
        {
            time += deltaTime;
            frameCount++;
        }

        internal static void Reset()
        {
            time = 0f;
            deltaTime = 0f;
            frameCount = 0;
            msTimeScale = 1f;
        }
    }
}
