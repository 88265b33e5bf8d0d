/// <summary>
/// Results of an ability cast attempt; OK is zero and the default.
/// </summary>
public enum AbilityCastStatus
{
    OK, OnCooldown, InvalidPosition
}
