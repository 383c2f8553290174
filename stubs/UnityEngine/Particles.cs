// Stands in for UnityEngine.ParticleSystem. Nothing is emitted; it holds its settings and whether it was played.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private bool mPlaying;

        public float startSize = 1f;
        public float startSpeed = 5f;

        public void Play()
        {
            mPlaying = true;
        }
    }
}
