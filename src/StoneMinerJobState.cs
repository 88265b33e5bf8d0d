/// <summary>
/// Stone miner job states; Idle is zero and the default, Deliver is four.
/// </summary>
public enum StoneMinerJobState
{
    Idle, Harvest, StoreStone, Chisel, Deliver
}
