// Stands in for UnityEngine.AudioClip, AudioSource and AudioListener. Nothing is heard; each holds its values.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        // Length in seconds (art loads blank, so 0 unless the host sets it).
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        private bool mPlaying;

        public AudioClip clip;

        // True from Play until Stop.
        public bool isPlaying
        {
            get { return mPlaying; }
        }

        public void Play()
        {
            mPlaying = true;
        }

        public void Stop()
        {
            mPlaying = false;
        }
    }

    public static class AudioListener
    {
        public static bool pause;
    }
}
