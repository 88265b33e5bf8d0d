// Stand-in for Unity's audio: sources record what they were asked to play, mixers keep their values; no sound is made. Written for this project.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    /// <summary>
    /// Create ignores its stream argument, and LoadAudioData and UnloadAudioData only return true,
    /// where Unity loads or frees the clip's sample data.
    /// </summary>
    public sealed class AudioClip : Object
    {
        public int samples { get; private set; }
        public int frequency { get; private set; } = 44100;
        public int channels { get; private set; } = 1;
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }
        public bool LoadAudioData() { return true; }
        public bool UnloadAudioData() { return true; }
    }

    public class AudioSource : Behaviour
    {
        bool playing, paused;
        float startedAt, pausedTime;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool mute { get; set; }
        public float spatialBlend { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public float dopplerLevel { get; set; } = 1f;
        public float spread { get; set; }
        public float panStereo { get; set; }
        public int priority { get; set; } = 128;
        public bool ignoreListenerPause { get; set; }
        public bool ignoreListenerVolume { get; set; }
        public bool bypassEffects { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        // Audio runs on real time, not game time; a clip that is not looping ends after its length.
        float Elapsed { get { return paused ? pausedTime : (Time.unscaledTime - startedAt) * Mathf.Abs(pitch); } }
        bool Ended { get { return !loop && clip != null && clip.length > 0f && Elapsed >= clip.length; } }

        public bool isPlaying { get { return playing && !paused && !Ended; } }
        public float time
        {
            get
            {
                if (!playing) return 0f;
                float t = Elapsed;
                return clip != null && clip.length > 0f ? (loop ? t % clip.length : Mathf.Min(t, clip.length)) : t;
            }
            set
            {
                if (paused) pausedTime = value;
                else startedAt = Time.unscaledTime - value / Mathf.Max(0.0001f, Mathf.Abs(pitch));
            }
        }
        public int timeSamples
        {
            get { return clip != null ? (int)(time * clip.frequency) : 0; }
            set { if (clip != null) time = (float)value / clip.frequency; }
        }

        // The last clip handed to PlayOneShot and how many have been fired, for hosts that check sounds.
        public AudioClip lastOneShot { get; private set; }
        public int oneShotCount { get; private set; }

        public void Play() { playing = true; paused = false; startedAt = Time.unscaledTime; }
        /// <summary>
        /// The delay here is ignored and playback starts at once, while Unity waits before
        /// starting.
        /// </summary>
        public void Play(ulong delay) { Play(); }
        public void PlayDelayed(float delay) { Play(); startedAt += delay; }
        /// <summary>
        /// The time argument is ignored and playback starts at once, unlike Unity, which starts at
        /// that point of the audio clock.
        /// </summary>
        public void PlayScheduled(double time) { Play(); }
        public void Stop() { playing = false; paused = false; }
        public void Pause()
        {
            if (!playing || paused) return;
            pausedTime = Elapsed;
            paused = true;
        }
        public void UnPause()
        {
            if (!paused) return;
            paused = false;
            time = pausedTime;
        }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        /// <summary>
        /// volumeScale is ignored and nothing plays, so isPlaying and time are unchanged, whereas
        /// Unity mixes the clip into this source's output.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale) { lastOneShot = clip; oneShotCount++; }
        /// <summary>
        /// Does nothing, unlike Unity, which makes a temporary object that plays the clip at the
        /// position.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();

        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        /// <summary>
        /// Any name is stored and true is returned, while Unity returns false for a name that is
        /// not an exposed parameter; GetFloat here knows only names set through SetFloat.
        /// </summary>
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return values.TryGetValue(name, out value); }
        public bool ClearFloat(string name) { return values.Remove(name); }

        /// <summary>
        /// Always empty, while Unity returns the groups whose paths match.
        /// </summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath) { return new AudioMixerGroup[0]; }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; internal set; }
    }
}
