// Stands in for UnityEngine.Screen: the display size, 1280 x 720 unless SCREEN_WIDTH / SCREEN_HEIGHT say
// otherwise (read at first use).
using System;

namespace UnityEngine
{
    public static class Screen
    {
        private static int mWidth;
        private static int mHeight;

        /// <summary>
        /// Unity reports the live window size; here the value, once read, stays fixed for the run.
        /// </summary>
        public static int width
        {
            get
            {
                if (mWidth <= 0)
                {
                    mWidth = FromEnvironment("SCREEN_WIDTH", 1280);
                }
                return mWidth;
            }
        }

        public static int height
        {
            get
            {
                if (mHeight <= 0)
                {
                    mHeight = FromEnvironment("SCREEN_HEIGHT", 720);
                }
                return mHeight;
            }
        }

        private static int FromEnvironment(string name, int fallback)
        {
            int value;
            string text = Environment.GetEnvironmentVariable(name);
            return int.TryParse(text, out value) && value > 0 ? value : fallback;
        }
    }
}
