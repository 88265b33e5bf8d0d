/// <summary>
/// Lord item rarities; Common is zero and the default, Legendary is two.
/// </summary>
public enum LordItemRarity
{
    Common, Rare, Legendary
}
