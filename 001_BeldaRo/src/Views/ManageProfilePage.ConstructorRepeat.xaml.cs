/*
 * Gives the partial ManageProfilePage, a Xamarin.Forms page that also implements IBackPage, a
 * parameterless constructor.
 */
using BeldaRo.Helpers;
using BeldaRo.Models;
using BeldaRo.Services;
using BeldaRo.ViewModels;
using BeldaRo.Views.Interface;
using BeldaRo.Enums;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Views
{
    public partial class ManageProfilePage : ContentPage, IBackPage
    {
        public ManageProfilePage()
        {
            // Loads the page's XAML layout; named controls stay null until this runs.
            InitializeComponent();
        }
    }
}
