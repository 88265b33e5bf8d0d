/*
 * Plays a looping AudioSource whose volume is recomputed each frame from its own volume, the
 * effects setting and a fade amount. A fadeAmount of 0 means full volume and 1 means silent.
 * Setting fade ramps it toward silence and then stops the sound or destroys the object, while
 * leaving fade unset ramps it back toward full. Awake picks a random clip from variations.
 */
using System.Collections.Generic;
using UnityEngine;

public class LoopingSoundEffect : MonoBehaviour {

    public AudioSource audioSource;
    public float volume = 0;
    public bool fade = false;
    /// <summary>
    /// Ranges from 0 (audible) to 1 (silent). It can overshoot 1 while fading out, or drop below 0
    /// while fading in for one frame before being set back to zero.
    /// </summary>
    float fadeAmount = 0;
    public float fadeTime = 2.0f;
    // If the sound is set to fade in, it start muted
    public bool fadeIn = false;
    public float fadeInTime = 1.0f;

    public bool isPlaying {
        get {
            if(audioSource) return audioSource.isPlaying;
            return false;
        }
    }

    public bool randomizePitch;
    public Vector2 randomPitchValue;
    public bool playOnStart;
    public bool destroyOnFade;

    public List<AudioClip> variations = new List<AudioClip>();

    private void Awake() {
        if (audioSource == null) {
            audioSource = gameObject.GetComponent<AudioSource>();
        }
        if(variations.Count > 0 && audioSource) {
            audioSource.clip = variations[Random.Range(0, variations.Count)];
            // The clip is swapped in Awake, so playOnAwake has to be honoured here by hand for the
            // chosen variation to be heard.
            if (audioSource.playOnAwake) {
                audioSource.Play();
            }
        }
    }

    void Start () {
        if(playOnStart) {
            Play();
        }
        VolumeLogic();
	}
	
	void Update () {
        FadeLogic();
        VolumeLogic();
    }

    void Init() {
        if(randomizePitch && audioSource) {
            // Random.Range picks a pitch between randomPitchValue.x and randomPitchValue.y.
            audioSource.pitch = Random.Range(randomPitchValue.x, randomPitchValue.y);
        }
    }

    void VolumeLogic() {
        if(audioSource == null) {
            return;
        }
        float modVolume = volume * SoundManager.instance.volumeData.effects * (1.0f - fadeAmount);

        if(TimeManager.instance.timeScale <= 0) {
            // Muted whenever the game's time scale is zero or below, such as while paused.
            modVolume = 0;
        }

        audioSource.volume = modVolume;
    }

    void FadeLogic() {
        if(fade) {
            if(fadeAmount < 1) {
                fadeAmount += (1.0f / fadeTime) * TimeManager.deltaTime;
            }
            // Ends once fadeAmount passes 0.95. Stop calls Reset, which clears fade, so a stopped
            // effect does not fade again next frame.
            if(fadeAmount > 0.95f) {
                if(destroyOnFade) {
                    Destroy(gameObject);
                } else {
                    Stop();
                }
            }
        }
        else {
            if(fadeAmount > 0) {
                // When not fading out, fadeAmount falls over fadeInTime, so a sound reset with
                // fadeIn set rises from silent to full in that time.
                fadeAmount -= (1.0f / fadeInTime) * TimeManager.deltaTime;
            } else {
                fadeAmount = 0;
            }
        }
    }

    public void Play() {
        Reset();
        if(audioSource) {
            audioSource.Play();
        }
    }

    public void Stop() {
        Reset();
        if(audioSource) {
            audioSource.Stop();
        }
    }

    void Reset() {
        fade = false;
        fadeAmount = 0;

        if(fadeIn) {
            // "full fade", nothing is playing
            fadeAmount = 1;
            if(audioSource) {
                audioSource.volume = 0;
            }
        }
    }


}
