/// <summary>
/// Movement directions for AI; None is the zero value and the default.
/// </summary>
public enum AIMovementDirection
{
    None, Back, Left, Right, Forward
}
