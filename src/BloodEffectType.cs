/// <summary>
/// Blood effect kinds; None, value zero, is the default.
/// </summary>
public enum BloodEffectType
{
    None, RedBlood, BlackBlood
}
