using System.Collections.Generic;
using UnityEngine;

// A one-shot sound that plays whenever its object is enabled. Owners detach it (parent = null) so
// it can finish after they are gone; a detached sound removes itself when done.
public class SoundEffect : MonoBehaviour
{
    public AudioSource audioSource;
    public float volume = 1f;
    public List<AudioClip> variations = new List<AudioClip>();
    public bool randomizePitch;
    public Vector2 randomPitchValue;

    private void Awake()
    {
        if (audioSource == null)
        {
            audioSource = gameObject.GetComponent<AudioSource>();
        }
    }

    private void OnEnable()
    {
        if (audioSource == null)
        {
            return;
        }
        if (variations.Count > 0)
        {
            audioSource.clip = variations[Random.Range(0, variations.Count)];
        }
        if (randomizePitch)
        {
            audioSource.pitch = Random.Range(randomPitchValue.x, randomPitchValue.y);
        }
        VolumeLogic();
        audioSource.Play();
    }

    private void Update()
    {
        // Without a clip nothing plays, so it counts as finished.
        if (audioSource == null || audioSource.clip == null || !audioSource.isPlaying)
        {
            Finish();
            return;
        }
        VolumeLogic();
    }

    // Muted while the game is paused, as LoopingSoundEffect does.
    private void VolumeLogic()
    {
        float modVolume = volume * SoundManager.instance.volumeData.effects;
        if (TimeManager.instance.timeScale <= 0)
        {
            modVolume = 0;
        }
        audioSource.volume = modVolume;
    }

    // A sound still under its owner is only switched off, so the owner can trigger it again.
    private void Finish()
    {
        if (transform.parent == null)
        {
            Destroy(gameObject);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
