/// <summary>
/// Character attributes; Large is zero, so an unassigned value reads as Large, not as none.
/// </summary>
public enum CharacterAttribute
{
    Large, Mounted, Machine, FireWeakness, ArrowResistance, BluntWeakness
}
