/*
 * Code-behind for a Xamarin.Forms resource dictionary whose constructor loads its XAML-defined
 * resources.
 */
namespace BeldaRo.Styles {
    using Xamarin.Forms;
    
    
    public partial class HeaderNavigationStyles : ResourceDictionary {
        public HeaderNavigationStyles() {
            this.InitializeComponent();
        }
    }
}
