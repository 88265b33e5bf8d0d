/// <summary>
/// Hit outcomes; None is zero, so the default is neither Hit nor Block.
/// </summary>
public enum HitOutcome
{
    None, Hit, Block
}
