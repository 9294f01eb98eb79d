// Stand-in for Xamarin.CommunityToolkit's Popup: how a popup is shown.
// ShowPopup/ShowPopupAsync wrap the popup in a PopupHostPage (a ContentPage whose Content is the
// popup's Content) and push it with PushModalAsync on the application's own navigation (the host's
// modal stack, not the Shell's, whose OnNavigating a real popup never passes), so the popup is the
// top page of the modal stack. Dismiss pops that page. The back button on it is
// the light dismiss: it dismisses with null when IsLightDismissEnabled, else it is ignored.
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    /// <summary>
    /// A view shown above the current page until it is dismissed.
    /// </summary>
    [ContentProperty(nameof(Content))]
    public class Popup : VisualElement
    {
        public static readonly BindableProperty ContentProperty =
            BindableProperty.Create(nameof(Content), typeof(View), typeof(Popup), propertyChanged: OnContentChanged);

        public static readonly BindableProperty SizeProperty =
            BindableProperty.Create(nameof(Size), typeof(Size), typeof(Popup), default(Size));

        public static readonly BindableProperty IsLightDismissEnabledProperty =
            BindableProperty.Create(nameof(IsLightDismissEnabled), typeof(bool), typeof(Popup), true);

        INavigation navigation;
        PopupHostPage host;
        TaskCompletionSource<object> completion;

        public View Content
        {
            get => (View)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        public Size Size
        {
            get => (Size)GetValue(SizeProperty);
            set => SetValue(SizeProperty, value);
        }

        /// <summary>
        /// Whether the back button (a tap outside on a phone) dismisses the popup with null.
        /// </summary>
        public bool IsLightDismissEnabled
        {
            get => (bool)GetValue(IsLightDismissEnabledProperty);
            set => SetValue(IsLightDismissEnabledProperty, value);
        }

        /// <summary>
        /// Closes the popup; ShowPopupAsync completes with <paramref name="result"/>.
        /// </summary>
        public void Dismiss(object result)
        {
            var page = host;
            host = null;
            if (page != null && navigation.ModalStack.LastOrDefault() == page)
            {
                navigation.PopModalAsync(false);
            }

            completion?.TrySetResult(result);
        }

        internal Task<object> Show()
        {
            var mainPage = Application.Current.MainPage;

            // Like the real popup, it hangs off the main page, and is shown by the platform.
            Parent = mainPage;
            navigation = Application.Current.NavigationProxy;
            completion = new TaskCompletionSource<object>();
            host = new PopupHostPage(this);
            navigation.PushModalAsync(host, false);
            return completion.Task;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (Content != null)
            {
                SetInheritedBindingContext(Content, BindingContext);
            }
        }

        static void OnContentChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue is View view)
            {
                view.Parent = (Popup)bindable;
            }
        }
    }

    /// <summary>
    /// The modal page that holds a shown popup's content.
    /// </summary>
    public class PopupHostPage : ContentPage
    {
        readonly Popup popup;

        internal PopupHostPage(Popup popup)
        {
            this.popup = popup;
            Resources = popup.Resources;
            SetBinding(BindingContextProperty, new Binding(nameof(BindingContext), source: popup));
            Content = popup.Content;
        }

        protected override bool OnBackButtonPressed()
        {
            if (popup.IsLightDismissEnabled)
            {
                popup.Dismiss(null);
            }

            return true;
        }
    }
}
