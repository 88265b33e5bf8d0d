/// <summary>
/// Player attack kinds; None is zero, so the default is no attack.
/// </summary>
public enum PlayerAttackType
{
    None, Attack1, Attack2
}
