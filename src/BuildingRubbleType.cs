/// <summary>
/// Building rubble kinds; None is zero, and Random is its own member, value three.
/// </summary>
public enum BuildingRubbleType
{
    None, Wood, Stone, Random
}
