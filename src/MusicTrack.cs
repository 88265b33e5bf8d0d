using UnityEngine;

// One playing piece of music, instantiated by MusicSoundManager. It plays once, fades out when
// replaced, and removes itself at the end.
public class MusicTrack : MonoBehaviour
{
    public AudioSource audioSource;
    public MusicTrackType trackType;
    public bool fadeOut;
    public float fadeTime = 2f;

    private float fade = 1f;

    private void Awake()
    {
        if (audioSource == null)
        {
            audioSource = gameObject.GetComponent<AudioSource>();
        }
    }

    private void Start()
    {
        if (audioSource == null)
        {
            return;
        }
        audioSource.loop = false;
        VolumeLogic();
        audioSource.Play();
    }

    private void Update()
    {
        // Victory and defeat swap the current track without setting fadeOut, so a replaced track fades too.
        if (fadeOut || MusicSoundManager.instance.currentTrack != this)
        {
            fade -= Time.deltaTime / fadeTime;
        }

        if (fade <= 0f || audioSource == null || audioSource.clip == null || !audioSource.isPlaying)
        {
            if (MusicSoundManager.instance.currentTrack == this)
            {
                MusicSoundManager.instance.currentTrack = null;
            }
            Destroy(gameObject);
            return;
        }
        VolumeLogic();
    }

    private void VolumeLogic()
    {
        audioSource.volume = MusicSoundManager.baseVolume * SoundManager.instance.volumeData.music * Mathf.Clamp01(fade);
    }
}
