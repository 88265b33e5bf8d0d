/// <summary>
/// Input functions; None is zero and the default, Skill2 is last at eighteen.
/// </summary>
public enum InputFunction
{
    None, Up, Down, Left, Right, ToggleControlMode, CamOrbitLeft, CamOrbitRight, CamZoomIn, CamZoomOut, CamReset, TogglePause, RotateBuilding, Block, Dash, AttackGround,
    CastAbility, Skill1, Skill2
}
