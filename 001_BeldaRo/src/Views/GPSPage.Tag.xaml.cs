/*
 * Gives GPSPage a public static TAG field holding the page's name string.
 */
using BeldaRo.ViewModels;
using Microsoft.AppCenter.Crashes;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Views
{
    public partial class GPSPage : ContentPage
    {
        public static string TAG = "GPSPage";
        
    }
}
