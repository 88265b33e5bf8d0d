/// <summary>
/// Hops farmer job states; Idle is zero and the default, Deliver is four.
/// </summary>
public enum HopsFarmerJobState
{
    Idle, Harvest, Plant, Store, Deliver
}
