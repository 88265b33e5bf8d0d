/// <summary>
/// Squad tiers; Basic is zero and the default, Boss is four.
/// </summary>
public enum SquadTier
{
    Basic, Advanced, Elite, Siege, Boss
}
