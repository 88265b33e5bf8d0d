/// <summary>
/// Tanner job states; Idle is zero and the default, Deliver is six.
/// </summary>
public enum TannerJobState
{
    Idle, GetSkin, StoreSkin, ProcessSkin, StoreLeather, CraftArmor, Deliver
}
