/// <summary>
/// Building kinds; None is zero and Road one, and values follow declaration order, so inserting a
/// member renumbers every member after it.
/// </summary>
public enum BuildingType
{
    None, Road, Keep, Housing, Storehouse, WoodcutterHut, StoneQuarry, IronMine, GrainFarm,
    AppleOrchard, PigFarm, HopsFarm, FlourMill, Bakery, Brewery, Tavern, Tannery, WeaponSmithy, ArmorSmithy,
    GrainField, HopsField, Wall, Gate, Barracks, Well, Chapel, TowerArrow, TowerBallista, TowerBombard, FishingHut,
    Marketplace, WallWood, TrapSpike
}
