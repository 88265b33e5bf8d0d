/// <summary>
/// Weapon hit sound kinds; Sword is zero and the default, Club is one.
/// </summary>
public enum WeaponHitSoundType
{
    Sword, Club
}
