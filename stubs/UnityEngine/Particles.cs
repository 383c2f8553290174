// Stands in for UnityEngine.ParticleSystem. Nothing is emitted; it holds its settings and whether it plays.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private bool mPlaying;

        public float startSize = 1f;
        public float startSpeed = 5f;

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
}
