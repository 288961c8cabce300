// Stand-in for UnityEngine.AudioSource and AudioClip (Unity engine): playing state only, no sound is made.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        float m_Length;
        public AudioClip() { }
        public AudioClip(string name, float length) { this.name = name; m_Length = length; }
        public float length => m_Length;
    }

    public class AudioSource : Behaviour
    {
        bool playing;
        double startedAt;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        // The clip last passed to PlayOneShot and when (realtimeSinceStartup); for the player's screen.
        public AudioClip lastOneShot { get; private set; }
        public float lastOneShotTime { get; private set; }

        // A clip that does not loop stops after its length (in unscaled time); a clip of length 0 plays until stopped.
        public bool isPlaying
        {
            get
            {
                if (!playing || clip == null) return false;
                if (loop || clip.length <= 0f) return true;
                return Time.realtimeSinceStartup - startedAt < clip.length / System.Math.Max(0.01f, System.Math.Abs(pitch));
            }
        }

        public void Play()
        {
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            playing = true;
            startedAt = Time.realtimeSinceStartup;
        }
        public void Pause() => playing = false;
        public void Stop() => playing = false;
        public void PlayOneShot(AudioClip clip)
        {
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            lastOneShot = clip;
            lastOneShotTime = Time.realtimeSinceStartup;
        }
    }
}
