/// <summary>
/// Grain farmer job states; Idle is zero and the default, Deliver is four.
/// </summary>
public enum GrainFarmerJobState
{
    Idle, Harvest, Seed, Store, Deliver
}
