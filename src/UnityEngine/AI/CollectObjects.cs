/*
 * Object collection modes with explicit values, so Volume is one and Children is two.
 */
namespace UnityEngine.AI
{
    public enum CollectObjects
    {
        All = 0,
        Children = 2,
        Volume = 1,
    }
}
