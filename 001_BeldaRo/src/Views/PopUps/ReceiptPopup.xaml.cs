/*
 * Shows receipt HTML in a popup sized from the main page, after rewriting three known links into
 * script calls that each carry a name. The web view's registered action receives that name and, on
 * the main thread, starts the send-money flow, opens an FAQ page in the browser, or clears the
 * navigation stack and goes to the About page, then closes the popup. Any other name, or a tap on
 * close, only dismisses it.
 */
using System.Linq;
using BeldaRo.CustomForms;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Views.PopUps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReceiptPopup : Popup
    {
        public ReceiptPopup(string receiptData = null)
        {
            InitializeComponent();

            var screenWidth = Application.Current.MainPage.Width;
            var screenHeight = Application.Current.MainPage.Height;
            // Leaves a margin inside the main page size; for a 400 by 800 page the popup is 380 by
            // 680.
            Size = new Size(screenWidth - 20, screenHeight - 120);

            if (!string.IsNullOrWhiteSpace(receiptData))
            {
                // The replacements run before the style is appended, and each name they pass
                // matches a case in the switch below.
                receiptData = receiptData.Replace("https://www.remitapp.example/wizard", "javascript:invokeCSharpAction(\"SendMoneyPage\");");
                receiptData = receiptData.Replace("https://www.remitapp.example/about-us/faq", "javascript:invokeCSharpAction(\"FAQ\");");
                receiptData = receiptData.Replace("##Model.ReceiptUrl##", "javascript:invokeCSharpAction(\"AboutPage\");");
                receiptData += "<style> table { border: 0 !important; } body { width: 100% !important; min-width: 50% !important; } </style>";


                HtmlWebViewSource html = new HtmlWebViewSource();
                html.Html = receiptData;
                receipt.Source = html;
                receipt.IsVisible = true;
            }

            // The action is registered even when no receipt HTML was given.
            receipt.RegisterAction(async data =>
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    switch (data)
                    {
                        case "SendMoneyPage":
                            await AppShell.resetFlowToSendMoney();
                            await Shell.Current.Navigation.PushAsync(new SendMoneyPage());
                            Dismiss(null);
                            break;
                        case "FAQ":
                            // An unset Language falls back to en-MX, so any value except en-US
                            // opens the first address.
                            if (Preferences.Get("Language", "en-MX") != "en-US")
                                await Browser.OpenAsync("https://www.remitapp.example/es/about-us/faq");
                            else
                                await Browser.OpenAsync("https://www.remitapp.example/en/about-us/faq");
                            Dismiss(null);
                            break;
                        case "AboutPage":
                            // The stack is copied with ToList first so pages can be removed while
                            // looping over the copy.
                            foreach (Page page in Navigation.NavigationStack.ToList())
                            {
                                if (page != null)
                                {
                                    Navigation.RemovePage(page);
                                }
                            }

                            await Shell.Current.GoToAsync("//AboutPage");
                            Dismiss(null);

                            break;
                        default:
                            Dismiss(null);
                            break;
                    }
                });
            });
        }

        void Close_Tapped(object sender, System.EventArgs e)
        {
            Dismiss(null);
        }
    }
}
