using BeldaRo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using BeldaRo.Views.Interface;
using Xamarin.CommunityToolkit.UI.Views;

namespace BeldaRo.Views
{
    public partial class RecipientsPage : ContentPage, IBackPage
    {
    }
}
