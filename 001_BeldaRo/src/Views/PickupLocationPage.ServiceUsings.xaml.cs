using BeldaRo.Helpers;
using BeldaRo.Services;
using BeldaRo.ViewModels;
using BeldaRo.Views.Interface;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Views
{
    public partial class PickupLocationPage : ContentPage, IBackPage
    {
    }
}
