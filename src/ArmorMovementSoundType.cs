/// <summary>
/// Armor movement sound kinds; None is the zero value and the default.
/// </summary>
public enum ArmorMovementSoundType
{
    None, Plate, PlateLarge
}
