/// <summary>
/// Block effect kinds; None is zero and the default, Metal is one.
/// </summary>
public enum BlockEffectType
{
    None, Metal
}
