/// <summary>
/// Hit effect kinds; None is zero and the default, Bone is three.
/// </summary>
public enum HitEffectType
{
    None, Stone, Wood, Bone
}
