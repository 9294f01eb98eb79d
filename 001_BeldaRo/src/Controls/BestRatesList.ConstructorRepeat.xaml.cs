/*
 * Constructs the BestRatesList collection view, whose XAML markup is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BestRatesList : CollectionView
    {

        public BestRatesList()
        {
            // Applies the properties and templates declared in the matching XAML markup.
            InitializeComponent();
        }

    }
}
