/// <summary>
/// Status effect kinds; the sole member Burning is zero, hence the default.
/// </summary>
public enum StatusEffectType
{
    Burning
}
