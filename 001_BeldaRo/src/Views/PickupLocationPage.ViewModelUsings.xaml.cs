using BeldaRo.ViewModels;
using BeldaRo.Views.Interface;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Views
{
    public partial class PickupLocationPage : ContentPage, IBackPage
    {
	}
}
