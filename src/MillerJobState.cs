/// <summary>
/// Miller job states; Idle is zero and the default, Deliver is three.
/// </summary>
public enum MillerJobState
{
    Idle, GetGrain, PourGrain, Deliver
}
