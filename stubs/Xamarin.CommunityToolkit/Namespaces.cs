// Stand-in for Xamarin.CommunityToolkit: the XAML xmlns and the namespaces the code only imports.
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.UI.Views")]
[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Effects")]

// A namespace exists in an assembly only through a type in it.
namespace Xamarin.CommunityToolkit.Converters
{
    internal static class NamespaceMarker
    {
    }
}

namespace Xamarin.CommunityToolkit.Markup
{
    internal static class NamespaceMarker
    {
    }
}

namespace Xamarin.CommunityToolkit.ObjectModel
{
    internal static class NamespaceMarker
    {
    }
}

namespace Xamarin.CommunityToolkit.Helpers
{
    internal static class NamespaceMarker
    {
    }
}

namespace Xamarin.CommunityToolkit.UI.Views.Options
{
    internal static class NamespaceMarker
    {
    }
}

namespace Xamarin.CommunityToolkit.Effects.Core
{
    internal static class NamespaceMarker
    {
    }
}
