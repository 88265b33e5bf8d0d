/// <summary>
/// Footstep sound kinds; None is zero and the default, Horse is four.
/// </summary>
public enum FootstepSoundType
{
    None, Small, Large, Huge, Horse
}
