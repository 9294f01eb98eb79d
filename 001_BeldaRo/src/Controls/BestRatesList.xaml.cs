using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Controls
{
    public partial class BestRatesList : CollectionView
    {
        /// <summary>
        /// Partial class; its layout comes from the XAML markup file.
        /// </summary>
        public BestRatesList()
        {
            // Must run first so markup-defined properties exist before use.
            InitializeComponent();
        }        
    }
}
