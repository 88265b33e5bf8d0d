// Stand-in for DarkTonic's Master Audio (sound groups played by name): no sound device, every sound is recorded in MasterAudio.played; written for this project.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public static class MasterAudio
    {
        public sealed class PlayedSound
        {
            public string group;
            public Vector3? position;
            public Transform followTransform;
            public float volume;
            public float? pitch;
            public float delay;
            public string variationName;
            public float time;
            public SoundGroupVariation variation;
        }

        // What a test can look at: every sound played, oldest first (the oldest drop off past maxRecorded).
        public static readonly List<PlayedSound> played = new List<PlayedSound>();
        public static int maxRecorded = 10000;

        // Length of a one-shot sound; there are no clips to measure.
        public static float defaultSoundLength = 2f;
        public static readonly Dictionary<string, MasterAudioGroup> groups = new Dictionary<string, MasterAudioGroup>();

        // The ambience layers are looping groups (see AmbienceSoundManager); others are one-shots unless configured.
        static readonly string[] loopedByDefault = { "AmbienceWind", "AmbienceForest", "AmbienceFertile", "AmbienceWater", "AmbienceBeach", "AmbienceBattle" };

        static GameObject root;

        public static MasterAudioGroup GetGroup(string sType)
        {
            if (!groups.TryGetValue(sType, out MasterAudioGroup g))
            {
                g = new MasterAudioGroup { name = sType, loop = System.Array.IndexOf(loopedByDefault, sType) >= 0, length = defaultSoundLength };
                groups[sType] = g;
            }
            return g;
        }

        public static PlaySoundResult PlaySound(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null)
        {
            return Play(sType, null, null, volumePercentage, pitch, delaySoundTime, variationName, true);
        }

        public static bool PlaySoundAndForget(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null)
        {
            return Play(sType, null, null, volumePercentage, pitch, delaySoundTime, variationName, false) != null;
        }

        public static bool PlaySound3DAtVector3AndForget(string sType, Vector3 sourcePosition, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null)
        {
            return Play(sType, sourcePosition, null, volumePercentage, pitch, delaySoundTime, variationName, false) != null;
        }

        public static bool PlaySound3DAtTransformAndForget(string sType, Transform sourceTrans, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null)
        {
            if (sourceTrans == null) return false;
            return Play(sType, sourceTrans.position, null, volumePercentage, pitch, delaySoundTime, variationName, false) != null;
        }

        public static PlaySoundResult PlaySound3DFollowTransform(string sType, Transform sourceTrans, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null)
        {
            if (sourceTrans == null) return null;
            return Play(sType, sourceTrans.position, sourceTrans, volumePercentage, pitch, delaySoundTime, variationName, true);
        }

        public static bool PlaySound3DFollowTransformAndForget(string sType, Transform sourceTrans, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null)
        {
            if (sourceTrans == null) return false;
            return Play(sType, sourceTrans.position, sourceTrans, volumePercentage, pitch, delaySoundTime, variationName, false) != null;
        }

        // Returns null when nothing plays (no group name or no transform); a variation object only when the caller keeps the result.
        static PlaySoundResult Play(string sType, Vector3? position, Transform follow, float volume, float? pitch, float delay, string variationName, bool keepVariation)
        {
            if (string.IsNullOrEmpty(sType)) return null;
            MasterAudioGroup group = GetGroup(sType);
            var record = new PlayedSound
            {
                group = sType, position = position, followTransform = follow, volume = volume, pitch = pitch,
                delay = delay, variationName = variationName, time = Time.time
            };
            var result = new PlaySoundResult { SoundPlayed = delay <= 0f, SoundScheduled = delay > 0f };
            if (keepVariation)
            {
                if (root == null)
                {
                    root = new GameObject("MasterAudio");
                    Object.DontDestroyOnLoad(root);
                }
                // Every kept sound gets a new object built here, whereas Master Audio plays sounds
                // on variation objects it already holds under each sound group.
                var go = new GameObject(sType + (variationName != null ? " " + variationName : ""));
                go.transform.SetParent(root.transform, false);
                if (position.HasValue) go.transform.position = position.Value;
                var audio = go.AddComponent<AudioSource>();
                var variation = go.AddComponent<SoundGroupVariation>();
                variation.Begin(group, audio, follow, volume * group.groupMasterVolume, pitch ?? 1f, delay);
                result.ActingVariation = variation;
                record.variation = variation;
            }
            played.Add(record);
            if (played.Count > maxRecorded) played.RemoveRange(0, played.Count - maxRecorded);
            return result;
        }
    }

    public sealed class PlaySoundResult
    {
        public SoundGroupVariation ActingVariation { get; set; }
        public bool SoundPlayed { get; set; }
        public bool SoundScheduled { get; set; }
    }

    // A sound group's settings, as the Master Audio prefab would hold them.
    public sealed class MasterAudioGroup
    {
        public string name;
        public float groupMasterVolume = 1f;
        public bool loop;
        public float length;
    }
}
