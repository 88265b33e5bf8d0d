/// <summary>
/// Control modes; ActionMode is zero, so the default is ActionMode.
/// </summary>
public enum ControlMode
{
    ActionMode, TacticalMode
}
