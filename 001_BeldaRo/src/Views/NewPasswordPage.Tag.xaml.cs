/*
 * Declares this page part with a static tag equal to its class name.
 */
using BeldaRo.Views.Interface;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Views
{
    public partial class NewPasswordPage : Xamarin.Forms.ContentPage, IBackPage
    {
        public static string TAG = nameof(NewPasswordPage);
    }
}
