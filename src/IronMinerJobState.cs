/// <summary>
/// Iron miner job states; Idle is zero and the default, Deliver is three.
/// </summary>
public enum IronMinerJobState
{
    Idle, Harvest, StoreOre, Deliver
}
