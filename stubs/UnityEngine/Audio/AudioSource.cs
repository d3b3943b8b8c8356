// Stand-in for the Unity engine's AudioSource and AudioClip, written from the game's calls: the clip and volume
// are kept; no sound is made.
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        private float loudness = 1f;

        public float volume
        {
            get { return loudness; }
            set { loudness = Mathf.Clamp01(value); }
        }

        public void Play()
        {
        }

        public void Stop()
        {
        }

        public void PlayOneShot(AudioClip clip)
        {
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
        }
    }
}
