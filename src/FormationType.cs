/// <summary>
/// Formation shapes; ShortLine is zero, so it is the default shape.
/// </summary>
public enum FormationType
{
    ShortLine, LongLine, Box, Circle
}
