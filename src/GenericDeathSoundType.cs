/// <summary>
/// Generic death sound kinds; None is zero and the default, Horse is three.
/// </summary>
public enum GenericDeathSoundType
{
    None, Male, Female, Horse
}
