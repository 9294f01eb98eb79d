using BeldaRo.ViewModels;
using Plugin.Media;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BeldaRo.Controls;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.CommunityToolkit.Converters;
using Sharpnado.Shadows;

namespace BeldaRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JourneyComplete : ContentPage
    {
    }
}
