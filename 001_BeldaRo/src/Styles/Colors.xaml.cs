/*
 * Code-behind for a compiled XAML resource dictionary.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Styles
{    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Colors : ResourceDictionary
    {
        public Colors()
        {
            // Fills the dictionary from its XAML; without this call it stays empty.
            InitializeComponent();
        }
    }
}
