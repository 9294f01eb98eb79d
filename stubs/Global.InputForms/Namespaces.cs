// Stand-in for Global.Libs.Extensions: a namespace the code only imports.
namespace Global.Libs.Extensions
{
    // A namespace exists in an assembly only through a type in it.
    internal static class NamespaceMarker
    {
    }
}
