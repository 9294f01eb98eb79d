using BeldaRo.ViewModels;
using BeldaRo.Views.Interface;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PickupLocationPage : ContentPage, IBackPage
    {
	}
}
