/// <summary>
/// Smithy kinds; Weapon is zero and the default, Armor is one.
/// </summary>
public enum SmithyType
{
    Weapon, Armor
}
