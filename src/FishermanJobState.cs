/// <summary>
/// Fisherman job states; Idle is zero and the default, Deliver is three.
/// </summary>
public enum FishermanJobState
{
    Idle, Harvest, Store, Deliver
}
