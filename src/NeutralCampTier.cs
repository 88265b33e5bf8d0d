/// <summary>
/// Neutral camp tiers; Weak is zero and the default, Strong is two.
/// </summary>
public enum NeutralCampTier
{
    Weak, Medium, Strong
}
