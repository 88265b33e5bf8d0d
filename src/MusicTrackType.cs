/// <summary>
/// Music track kinds; MainMenu is zero and the default, Retreat is six.
/// </summary>
public enum MusicTrackType
{
    MainMenu, Attack, Boss, Calm, Victory, Defeat, Retreat
}
