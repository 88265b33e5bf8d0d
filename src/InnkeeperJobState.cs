/// <summary>
/// Innkeeper job states; Idle is zero and the default, StoreAle is two.
/// </summary>
public enum InnkeeperJobState
{
    Idle, GetAle, StoreAle
}
