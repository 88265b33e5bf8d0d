/// <summary>
/// Lord item kinds; Ability is zero and the default, Accessory is two.
/// </summary>
public enum LordItemType
{
    Ability, Skill, Accessory
}
