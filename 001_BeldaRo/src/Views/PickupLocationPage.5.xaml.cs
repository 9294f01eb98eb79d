using BeldaRo.Helpers;
using BeldaRo.Interfaces;
using BeldaRo.Services;
using BeldaRo.ViewModels;
using BeldaRo.Views.Interface;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PickupLocationPage : ContentPage, IBackPage
    {
    }
}
