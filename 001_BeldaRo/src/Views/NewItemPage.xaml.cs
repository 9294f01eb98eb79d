/*
 * Shows a new-item page whose bindings resolve against a fresh NewItemViewModel.
 */
using BeldaRo.Models;
using BeldaRo.ViewModels;
using Xamarin.Forms;

namespace BeldaRo.Views
{
    public partial class NewItemPage : ContentPage
    {
        public Item Item { get; set; }

        public NewItemPage()
        {
            InitializeComponent();
            BindingContext = new NewItemViewModel();
        }
    }
}
