/// <summary>
/// Jump sound sizes; Small is zero and the default, Huge is two.
/// </summary>
public enum JumpSoundType
{
    Small, Large, Huge
}
