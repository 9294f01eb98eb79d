/*
 * Adds to the AboutPage class a public static TAG string set to "HomePage".
 */
using BeldaRo.ViewModels;
using Refit;
using System.Security.Cryptography.X509Certificates;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage : ContentPage
    {
        public static string TAG = "HomePage";
    }
}
