// Stand-in for Unity's AudioSource and AudioClip: hold the clip and volume; no sound is made. oneShot keeps the
// clip PlayOneShot was last given, for tests to hear.
namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool isPlaying { get; private set; }
        public bool playOnAwake { get; set; } = true;
        public AudioClip oneShot { get; private set; }

        void OnEnable() { if (playOnAwake) Play(); }
        public void Play() => isPlaying = clip != null;
        public void PlayOneShot(AudioClip clip) => oneShot = clip;
    }
}
