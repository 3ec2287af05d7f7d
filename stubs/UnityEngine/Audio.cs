// Stand-in for UnityEngine's audio (AudioSource, AudioClip, AudioListener, AudioLowPassFilter, UnityEngine.Audio):
// the settings the game makes; no sound is played.
namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

    public sealed class AudioClip : Object { AudioClip() { } }

    public class AudioSource : Behaviour
    {
        float _volume = 1f;
        public AudioClip clip { get; set; }
        public float volume { get => _volume; set => _volume = Mathf.Clamp(value, 0f, 1f); }
        public float pitch { get; set; } = 1f;
        public bool mute { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public int priority { get; set; } = 128;
        public float spatialBlend { get; set; }
        public float dopplerLevel { get; set; } = 1f;
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; }

        public void Play() { }
        public void Stop() { }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }

    public class AudioLowPassFilter : Behaviour { }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
    }
}

// The namespace AudioManager imports; the game names none of its types, but a namespace needs one to exist.
namespace UnityEngine.Audio
{
    public sealed class AudioMixer : Object { }
}
