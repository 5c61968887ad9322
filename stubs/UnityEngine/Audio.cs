// Part of the Unity engine stand-in: audio clips and sources keep their state; nothing is heard.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }
        public int frequency { get; private set; }
        public int samples { get; private set; }
        public int channels { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip
            {
                name = name,
                frequency = frequency,
                samples = lengthSamples,
                channels = channels,
                length = frequency > 0 ? (float)lengthSamples / frequency : 0f
            };
        }
    }

    public static class AudioSettings
    {
        /// <summary>
        /// This stub reads the real-time clock since startup, so scheduled starts and ends follow
        /// wall time; Unity's dspTime instead comes from the audio system's own clock, which counts
        /// the samples it has processed.
        /// </summary>
        public static double dspTime { get { return Time.realtimeSinceStartup; } }
    }

    // Playing is kept as a start time on the dsp clock; a clip that is not looped ends after its
    // length, and a scheduled end time ends it too.
    public sealed class AudioSource : Behaviour
    {
        double startDsp = double.NaN, endDsp = double.PositiveInfinity;
        float startOffset;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;

        double Elapsed { get { return Math.Max(0.0, AudioSettings.dspTime - startDsp); } }

        public bool isPlaying
        {
            get
            {
                if (double.IsNaN(startDsp)) return false;
                double now = AudioSettings.dspTime;
                if (now >= endDsp) return false;
                if (!loop && clip != null && clip.length > 0f && startOffset + Elapsed >= clip.length) return false;
                return true;
            }
        }

        public float time
        {
            get
            {
                if (double.IsNaN(startDsp)) return startOffset;
                float t = startOffset + (float)Elapsed;
                if (clip != null && clip.length > 0f) t = loop ? t % clip.length : Math.Min(t, clip.length);
                return t;
            }
            set
            {
                if (!double.IsNaN(startDsp)) startDsp = AudioSettings.dspTime;
                startOffset = value;
            }
        }

        public void Play() { PlayScheduled(AudioSettings.dspTime); }

        public void PlayScheduled(double time)
        {
            startDsp = time;
            endDsp = double.PositiveInfinity;
        }

        public void SetScheduledEndTime(double time) { endDsp = time; }

        public void Stop()
        {
            startDsp = double.NaN;
            startOffset = 0f;
        }
    }
}
