// Stand-in for XF.Material's dialog configurations: fonts and margin, not drawn on a text screen.
using Xamarin.Forms;

namespace XF.Material.Forms.UI.Dialogs.Configurations
{
    public class MaterialAlertDialogConfiguration
    {
        public string TitleFontFamily { get; set; }

        public string MessageFontFamily { get; set; }

        public string ButtonFontFamily { get; set; }

        public Thickness Margin { get; set; }
    }

    public class MaterialInputDialogConfiguration : MaterialAlertDialogConfiguration
    {
        public string InputPlaceholderFontFamily { get; set; }

        public string InputTextFontFamily { get; set; }
    }
}
