// Stand-in for DarkTonic's Master Audio SoundGroupVariation: one playing sound whose volume fades over frames; written for this project.
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class SoundGroupVariation : MonoBehaviour
    {
        public MasterAudioGroup ParentGroup { get; private set; }
        public AudioSource VarAudio { get; private set; }
        public Transform FollowTransform { get; private set; }

        bool playing;
        float endTime;
        float fadeFrom, fadeTo, fadeDuration, fadeElapsed;
        bool fading;

        // Sounds run on unscaled time: pausing the game does not stretch them.
        public bool IsPlaying { get { return playing && (ParentGroup.loop || Time.unscaledTime < endTime); } }

        internal void Begin(MasterAudioGroup group, AudioSource audio, Transform follow, float volume, float pitch, float delay)
        {
            ParentGroup = group;
            VarAudio = audio;
            FollowTransform = follow;
            audio.volume = volume;
            audio.pitch = pitch;
            audio.loop = group.loop;
            audio.Play();
            playing = true;
            endTime = Time.unscaledTime + delay + group.length;
        }

        public void Stop()
        {
            if (!playing) return;
            playing = false;
            fading = false;
            VarAudio.Stop();
            // The variation's object is destroyed when it stops, whereas Master Audio keeps its
            // variations under their group and reuses them for later sounds.
            Destroy(gameObject);
        }

        public void FadeToVolume(float newVolume, float fadeTime)
        {
            if (fadeTime <= 0f)
            {
                fading = false;
                VarAudio.volume = newVolume;
                return;
            }
            fadeFrom = VarAudio.volume;
            fadeTo = newVolume;
            fadeDuration = fadeTime;
            fadeElapsed = 0f;
            fading = true;
        }

        void Update()
        {
            if (!playing) return;
            if (!IsPlaying) { Stop(); return; }
            if (FollowTransform != null) transform.position = FollowTransform.position;
            if (fading)
            {
                fadeElapsed += Time.unscaledDeltaTime;
                float t = Mathf.Clamp01(fadeElapsed / fadeDuration);
                VarAudio.volume = Mathf.Lerp(fadeFrom, fadeTo, t);
                if (t >= 1f) fading = false;
            }
        }
    }
}
