/// <summary>
/// Ground hit effect sizes; Small is zero and the default, VeryLarge is two.
/// </summary>
public enum GroundHitEffectType
{
    Small, Large, VeryLarge
}
