// Stands in for UnityEngine.Random: the game's random numbers, over System.Random.
namespace UnityEngine
{
    public static class Random
    {
        private static readonly System.Random msRandom = new System.Random();

        // Both ends included.
        public static float Range(float min, float max)
        {
            return min + (float)msRandom.NextDouble() * (max - min);
        }

        // max excluded; an empty range gives min.
        public static int Range(int min, int max)
        {
            return max <= min ? min : msRandom.Next(min, max);
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    float m = v.sqrMagnitude;
                    if (m > 1e-6f && m <= 1f)
                    {
                        return v / Mathf.Sqrt(m);
                    }
                }
            }
        }
    }
}
