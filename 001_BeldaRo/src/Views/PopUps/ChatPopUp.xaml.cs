/*
 * Shows a transparent popup sized from the main page and holding a browser view; the browser's
 * registered action and the close tap both dismiss it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Views.PopUps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChatPopUp : Xamarin.CommunityToolkit.UI.Views.Popup
    {
        public ChatPopUp()
        {
            InitializeComponent();

            var windowWidth = (Application.Current.MainPage).Width;
            var windowHeight = (Application.Current.MainPage).Height;

            // Leaves a 40-unit horizontal and 150-unit vertical margin, so a 400x800 page gives a
            // 360x650 popup.
            Size = new Size(windowWidth - 40, windowHeight - 150);
            Background = Brush.Transparent;

            Content.Background = Brush.Transparent;
            browser.HeightRequest = windowHeight - 150;
            browser.WidthRequest = windowWidth - 40;

            // The data argument is ignored, and invoking the action dismisses the popup.
            browser.RegisterAction(data =>
            {
                Dismiss(null);
            });
        }

        void Close_Tapped(object sender, System.EventArgs e)
        {
            Dismiss(null);
        }
    }
}
