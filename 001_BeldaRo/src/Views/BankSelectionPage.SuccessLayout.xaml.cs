using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using BeldaRo.ViewModels;
using BeldaRo.Views.Interface;

namespace BeldaRo.Views
{
    public partial class BankSelectionPage : ContentPage, IBackPage
    {

    }
}
