/*
 * Lets the page's pickup-location view model decide what the device back button does, otherwise
 * using the default page behaviour.
 */
using BeldaRo.Controls;
using BeldaRo.Extensions;
using BeldaRo.Services;
using BeldaRo.ViewModels;
using BeldaRo.Views.Interface;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Views
{
    public partial class PickupLocationPage : ContentPage, IBackPage
    {
        protected override bool OnBackButtonPressed()
        {
            // The view model's result is returned unchanged; true cancels the back navigation.
            if (BindingContext is PickupLocationViewModel viewModel)
                return viewModel.OnBackPressed();

            return base.OnBackButtonPressed();
        }
    }
}
