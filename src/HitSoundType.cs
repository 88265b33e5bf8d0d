/// <summary>
/// Hit sound kinds; Slash is zero, so it is the default, Blunt is one.
/// </summary>
public enum HitSoundType
{
    Slash, Blunt
}
