/// <summary>
/// Apple farmer job states; Idle is zero, so default(AppleFarmerJobState) is Idle.
/// </summary>
public enum AppleFarmerJobState
{
    Idle, Harvest, Store, Deliver
}
