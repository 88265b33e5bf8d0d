/// <summary>
/// Priest job states; Wander is zero, so it is the default, Preach is two.
/// </summary>
public enum PriestJobState
{
    Wander, Return, Preach
}
