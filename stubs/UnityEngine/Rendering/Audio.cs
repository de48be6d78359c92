// Stand-in for the Unity engine's AudioSource and AudioClip: nothing is heard; what plays is recorded.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public class AudioClip : Object
    {
        public float length { get; set; } = 1f;
    }

    public class AudioSource : Behaviour
    {
        // Names of the clips played, in order, for tests to read.
        public static readonly List<string> Played = new List<string>();

        public AudioClip clip;
        public float volume = 1f, pitch = 1f, spatialBlend;
        public bool loop, playOnAwake = true;
        public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;
        bool playing;
        float started;

        // Playing from Play until Stop, or until the clip has run its length when not looping.
        public bool isPlaying { get { return playing && clip != null && isActiveAndEnabled && (loop || Time.unscaledTime - started < clip.length); } }

        public void Play()
        {
            if (clip == null) return;
            playing = true;
            started = Time.unscaledTime;
            Played.Add(clip.name);
        }
        public void Stop() { playing = false; }
    }
}
