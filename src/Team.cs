/// <summary>
/// Teams; Attacker is zero, so an unassigned value is Attacker.
/// </summary>
public enum Team
{
    Attacker, Defender
}
