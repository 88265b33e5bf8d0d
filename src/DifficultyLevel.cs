/// <summary>
/// Difficulty levels; Hard is zero and the default, Brutal is last at three.
/// </summary>
public enum DifficultyLevel
{
    Hard, Medium, Easy, Brutal
}
