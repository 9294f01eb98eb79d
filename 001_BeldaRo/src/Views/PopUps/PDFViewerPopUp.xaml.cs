/*
 * Popup that shows a PDF in its web view; when an HTML source is passed, it replaces the web
 * view's source.
 */
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Views.PopUps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PDFViewerPopUp : Popup
    {
        public PDFViewerPopUp(HtmlWebViewSource pdfSource = null)
        {
            InitializeComponent();

            if (pdfSource != null)
            {
                wbPDF.Source = pdfSource;
            }
        }
    }
}
