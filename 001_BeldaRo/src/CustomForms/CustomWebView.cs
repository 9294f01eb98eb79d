using System;
using Xamarin.Forms;

namespace BeldaRo.CustomForms
{
    /// <summary>
    /// WebView showing a local page (Uri) or given HTML; the page's invokeCSharpAction(data)
    /// reaches the action registered here.
    /// </summary>
    public class CustomWebView : WebView
    {
        Action<string> action;

        public static readonly BindableProperty UriProperty =
            BindableProperty.Create(nameof(Uri), typeof(string), typeof(CustomWebView), null, propertyChanged: OnUriChanged);

        public static readonly BindableProperty ForReceiptProperty =
            BindableProperty.Create(nameof(ForReceipt), typeof(bool), typeof(CustomWebView), false);

        public string Uri
        {
            get { return (string)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }

        public bool ForReceipt
        {
            get { return (bool)GetValue(ForReceiptProperty); }
            set { SetValue(ForReceiptProperty, value); }
        }

        /// <summary>
        /// The local page that Uri names is a resource of the app (chat.html); its HTML is shown.
        /// </summary>
        static void OnUriChanged(BindableObject bindable, object oldValue, object newValue)
        {
            using (var reader = new System.IO.StreamReader(typeof(CustomWebView).Assembly.GetManifestResourceStream((string)newValue)))
            {
                ((CustomWebView)bindable).Source = new HtmlWebViewSource { Html = reader.ReadToEnd() };
            }
        }

        public void RegisterAction(Action<string> callback)
        {
            action = callback;
        }

        /// <summary>
        /// Called with the data the page passes to invokeCSharpAction.
        /// </summary>
        public void InvokeAction(string data)
        {
            action?.Invoke(data);
        }
    }
}
