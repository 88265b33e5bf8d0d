/*
 * Glow types with explicit values; Selective is zero, so it is the default.
 */
namespace MK.Glow
{
    public enum GlowType
    {
        Selective = 0,
        Fullscreen = 1,
    }
}
