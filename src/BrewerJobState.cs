/// <summary>
/// Brewer job states; Idle is zero and the default value.
/// </summary>
public enum BrewerJobState
{
    Idle, GetHops, PutHops, Brew, Deliver
}
