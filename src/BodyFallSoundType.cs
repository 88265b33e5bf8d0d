/// <summary>
/// Body fall sound sizes; with no None member, Small is the zero default.
/// </summary>
public enum BodyFallSoundType
{
    Small, Large, Huge
}
