/// <summary>
/// Squad veterancy ranks; Recruit is zero and the default, Elite is three.
/// </summary>
public enum SquadVeterancyRank
{
    Recruit, Regular, Veteran, Elite
}
