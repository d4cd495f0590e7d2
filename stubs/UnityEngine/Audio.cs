// Stand-in for the engine's audio: no device. AudioSource prints what it plays and stops, and plays
// for the clip's length in unscaled time (for ever when looping).
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        internal float clipLength;

        public float length { get { return clipLength; } }
    }

    public class AudioSource : Behaviour
    {
        bool playing;
        float startedAt;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float pitch { get; set; } = 1f;
        public float volume { get; set; } = 1f;
        public int timeSamples { get; set; }

        public bool isPlaying
        {
            get
            {
                if (!playing)
                    return false;
                // Pitch is ignored: the clip plays for its full length in real seconds, while in
                // Unity a pitch of 2 ends it in half the time.
                if (!loop && (clip == null || Time.realtimeSinceStartup - startedAt >= clip.length))
                    playing = false;
                return playing;
            }
        }

        public void Play()
        {
            Console.WriteLine("[Audio] play " + (clip == null ? "(none)" : clip.name));
            playing = clip != null;
            startedAt = Time.realtimeSinceStartup;
        }

        public void Stop()
        {
            Console.WriteLine("[Audio] stop " + (clip == null ? "(none)" : clip.name));
            playing = false;
        }
    }

    public static class AudioListener
    {
        static float vol = 1f;

        public static float volume
        {
            get { return vol; }
            set { vol = value; }
        }
    }
}
