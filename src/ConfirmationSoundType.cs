/// <summary>
/// Confirmation sound kinds; Select is zero and the default, Attack is two.
/// </summary>
public enum ConfirmationSoundType
{
    Select, Move, Attack
}
