// Stand-in for Rg.Plugins.Popup: its Extensions namespace, which the code only imports.
namespace Rg.Plugins.Popup.Extensions
{
    // A namespace exists in an assembly only through a type in it.
    internal static class NamespaceMarker
    {
    }
}
