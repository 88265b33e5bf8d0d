/// <summary>
/// Pig farmer job states; Idle is zero and the default, Deliver is six.
/// </summary>
public enum PigFarmerJobState
{
    Idle, GetGrain, Feed, GetPig, PutPig, Process, Deliver
}
