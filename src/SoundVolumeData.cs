// Saved with BinaryFormatter in the settings file, so it holds no engine types.
[System.Serializable]
public class SoundVolumeData
{
    public float effects = 1f;
    public float music = 1f;

    public float GetVolume(SoundVolumeType volumeType)
    {
        if (volumeType == SoundVolumeType.Music)
        {
            return music;
        }
        return effects;
    }

    public SoundVolumeData Clone()
    {
        return new SoundVolumeData { effects = effects, music = music };
    }
}
