/*
 * Code-behind for a XAML resource dictionary compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace BeldaRo.Styles
{    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EntryStyles : ResourceDictionary
    {
        public EntryStyles()
        {
            // Loads the XAML-declared entries into this dictionary, so they exist before lookup.
            InitializeComponent();
        }
    }
}
