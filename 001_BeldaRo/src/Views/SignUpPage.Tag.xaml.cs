/*
 * Gives the sign-up page a static TAG string holding its class name, "SignUpPage".
 */
using BeldaRo.Views.Interface;
using Xamarin.Forms;

namespace BeldaRo.Views
{
    public partial class SignUpPage : ContentPage, IBackPage
    {
        public static string TAG = nameof(SignUpPage);
    }
}
