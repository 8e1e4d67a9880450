// Stand-in for the Unity engine: audio (AudioSource keeps its play state and plays no sound,
// AudioClip, AudioMixer keeping its exposed values).
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length;

        protected AudioClip() { }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute;
        public float volume = 1f;
        public bool loop;
        bool playing;
        float playStartTime;

        // A clip of unknown (zero) length keeps playing until stopped.
        public bool isPlaying
        {
            get { return playing && (loop || clip == null || clip.length <= 0f || Time.time - playStartTime < clip.length); }
        }

        public void Play() { playing = true; playStartTime = Time.time; }
        public void Stop() { playing = false; }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        Dictionary<string, float> values = new Dictionary<string, float>();

        public AudioMixer() { }

        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return values.TryGetValue(name, out value); }
    }
}
