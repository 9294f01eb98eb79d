/*
 * Help popup whose content comes from its paired XAML markup, loaded when an instance is created.
 */
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Views.PopUps
{
    public partial class HelpPopUp : Popup
    {
        public static string TAG = "HelpPopUp";
        public HelpPopUp()
        {
            // Builds the XAML-declared controls, so any named elements exist only after this call.
            InitializeComponent();
        }
    }
}
