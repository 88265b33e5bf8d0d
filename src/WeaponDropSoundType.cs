/// <summary>
/// Weapon drop sound sizes; Small is zero and the default, Large is two.
/// </summary>
public enum WeaponDropSoundType
{
    Small, Medium, Large
}
