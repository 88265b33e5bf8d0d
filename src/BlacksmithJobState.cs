/// <summary>
/// Blacksmith job states; Idle holds value zero, so it is the default.
/// </summary>
public enum BlacksmithJobState
{
    Idle, GetIron, StoreIron, Craft, Deliver
}
