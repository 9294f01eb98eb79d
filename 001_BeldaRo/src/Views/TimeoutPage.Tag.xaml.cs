/*
 * Gives the partial TimeoutPage class, a compiled-XAML page that implements IBackPage, a static
 * TAG string.
 */
using BeldaRo.Controls;
using BeldaRo.CustomForms;
using BeldaRo.Extensions;
using BeldaRo.Resx;
using BeldaRo.Views.Interface;
using Plugin.InputKit.Shared.Controls;
using Refit;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimeoutPage : ContentPage, IBackPage
    {
        /// <summary>
        /// nameof yields "TimeoutPage" at compile time, so the value follows any rename of the
        /// class.
        /// </summary>
        public static string TAG = nameof(TimeoutPage);
    }
}
