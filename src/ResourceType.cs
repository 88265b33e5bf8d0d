/// <summary>
/// Resource kinds; None is zero and the default, HeavyArmor is thirteen.
/// </summary>
public enum ResourceType
{
    None, Gold, Wood, Stone, Iron, Food, Grain, Flour, Skins, Hops, Ale, Weapons, LightArmor, HeavyArmor
}
