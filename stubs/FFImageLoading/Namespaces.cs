// Stand-in for FFImageLoading: namespaces the code only imports.
namespace FFImageLoading
{
    // A namespace exists in an assembly only through a type in it.
    internal static class NamespaceMarker
    {
    }
}

namespace FFImageLoading.Helpers
{
    internal static class NamespaceMarker
    {
    }
}
