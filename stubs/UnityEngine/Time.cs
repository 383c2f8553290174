// Stands in for UnityEngine.Time: the frame clock, advanced by EngineHost.Step.
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static int frameCount { get; private set; }

        internal static void BeginFrame(float dt)
        {
            // Unlike Unity, deltaTime ignores timeScale and maximumDeltaTime.
            deltaTime = dt;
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
        }
    }
}
