/// <summary>
/// Gameplay option slider kinds; AimSpeed is zero and the default.
/// </summary>
public enum GameplayOptionSliderType
{
    AimSpeed, CameraPanSpeed
}
