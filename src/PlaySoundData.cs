// A sound group name and how far from the camera it may still be heard.
[System.Serializable]
public class PlaySoundData
{
    // Must default to empty: CharacterSound compares it with string.Empty.
    public string sound = string.Empty;
    public float cameraDistance = 60f;
}
