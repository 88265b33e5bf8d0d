/// <summary>
/// Sound volume kinds; Effects is zero and the default, Music is one.
/// </summary>
public enum SoundVolumeType
{
    Effects, Music
}
