/// <summary>
/// Graphics option kinds; vSync is zero and the default, Bloom is three.
/// </summary>
public enum GraphicsOptionType
{
    vSync, SoftParticles, DepthOfField, Bloom
}
