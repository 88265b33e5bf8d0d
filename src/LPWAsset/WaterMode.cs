/*
 * Flag values for water modes; Simple is zero, so Reflective combined with Refractive gives three.
 */
namespace LPWAsset
{
    [System.Flags]
    public enum WaterMode
    {
        Simple = 0,
        Reflective = 1,
        Refractive = 2,
    }
}
