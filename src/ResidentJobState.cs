/// <summary>
/// Resident job states; Return is zero, so the default is Return.
/// </summary>
public enum ResidentJobState
{
    Return, HouseIdle, InvadeRunHome, BuildingGo, WellGo, WellReturn, MarketGo, MarketShop, MarketReturn, TavernDrink, 
    TavernReturn
}
