/// <summary>
/// Woodcutter job states; Idle is zero and the default, Plant is five.
/// </summary>
public enum WoodcutterJobState
{
    Idle, Harvest, StoreLog, Saw, Deliver, Plant
}
