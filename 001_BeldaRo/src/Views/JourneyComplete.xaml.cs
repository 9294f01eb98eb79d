using BeldaRo.Resources;
using BeldaRo.ViewModels;
using Plugin.Media;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using BeldaRo.Controls;
using BeldaRo.Forms.ComponentStyles;
using Xamarin.CommunityToolkit.UI.Views;
using BeldaRo.ExternalProjects.Localization.Forms;
using Xamarin.CommunityToolkit.Converters;
using Sharpnado.Shadows;

namespace BeldaRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JourneyComplete : ContentPage
    {
    }
}
