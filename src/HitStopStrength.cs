/// <summary>
/// Hit stop strengths; None is zero and the default, Strong is three.
/// </summary>
public enum HitStopStrength
{
    None, Weak, Medium, Strong
}
