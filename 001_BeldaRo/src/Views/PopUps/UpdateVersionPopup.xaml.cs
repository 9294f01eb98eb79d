/*
 * Popup page that loads its XAML layout, then binds it to a new view model built from the required
 * flag and latest version string.
 */
using BeldaRo.ViewModels;
using System;
using Xamarin.Forms;
using Rg.Plugins.Popup.Pages;

namespace BeldaRo.Views.PopUps
{
    public  partial class UpdateVersionPopup : PopupPage
    {
        public UpdateVersionPopup(Boolean isrequired,String latestVersion)
        {
            InitializeComponent();
            BindingContext = new UpdateVersionViewModel(isrequired,latestVersion);
        }
        
    }
}
