// Stand-in for Team Utility's input package: src only opens the TeamUtility.IO namespace, which needs one type to exist; written for this project.
namespace TeamUtility.IO
{
    internal static class NamespacePlaceholder { }
}
