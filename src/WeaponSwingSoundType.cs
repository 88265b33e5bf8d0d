/// <summary>
/// Weapon swing sound sizes; Small is zero and the default, Giant is five.
/// </summary>
public enum WeaponSwingSoundType
{
    Small, Medium, Large, VeryLarge, Huge, Giant
}
