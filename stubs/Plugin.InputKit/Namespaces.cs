// Stand-in for Plugin.InputKit: its root namespace, which the code only imports.
namespace Plugin.InputKit
{
    // A namespace exists in an assembly only through a type in it.
    internal static class NamespaceMarker
    {
    }
}
