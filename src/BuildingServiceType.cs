/// <summary>
/// Building service kinds; None is zero and the default, Market is four.
/// </summary>
public enum BuildingServiceType
{
    None, Tavern, Chapel, Well, Market
}
