// Stand-in for Sharpnado.Shadows: its start-up call, and the namespaces the code imports.
using System;

namespace Sharpnado.Shades
{
    public static class Initializer
    {
        /// <summary>
        /// Nothing to set up: shadows are not drawn on a text screen.
        /// </summary>
        public static void Initialize(bool loggerEnable, bool debugLogEnable = false, Action<string> loggerDelegate = null, string filter = null)
        {
        }
    }
}

namespace Sharpnado.Shadows
{
    // A namespace exists in an assembly only through a type in it.
    internal static class NamespaceMarker
    {
    }
}
