/// <summary>
/// Throne servant job states; Idle is zero and the default, Leave is four.
/// </summary>
public enum ThroneServantJobState
{
    Idle, PickUp, Drop, Dispose, Leave
}
