/*
 * Implements a header bar control, built on a PancakeView, that pages configure through bindable
 * properties: close and help commands with parameters, title, hint, image, step number, navigation
 * mode and several display flags. Most property-change callbacks only cast the bindable object. A
 * change to IsBackgroundVisible goes through SetBackground, which clears the gradient and color.
 * The help label is filled with localized text at construction, again on every language-change
 * message from MessagingCenter, and whenever Title is assigned through its CLR setter. The Image
 * getter falls back to a default file name, and the UseSafeArea setter adjusts the top padding on
 * iOS.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;
using BeldaRo.Enums;
using BeldaRo.Localization;
using BeldaRo.Extensions;

namespace BeldaRo.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HeaderNavigationPage : PancakeView
    {

        /// <summary>
        /// No default value is given, so the close command and its parameter stay null until a page
        /// sets or binds them.
        /// </summary>
        public static readonly BindableProperty CloseCommandProperty =
            BindableProperty.Create(
                nameof(CloseCommand),
                typeof(ICommand),
                typeof(HeaderNavigationPage));

        public static readonly BindableProperty CloseCommandParameterProperty =
            BindableProperty.Create(
                nameof(CloseCommandParameter),
                typeof(object),
                typeof(HeaderNavigationPage));

        public static readonly BindableProperty HelpCommandProperty =
            BindableProperty.Create(
                nameof(HelpCommand),
                typeof(ICommand),
                typeof(HeaderNavigationPage));

        public static readonly BindableProperty HelpCommandParameterProperty =
            BindableProperty.Create(
                nameof(HelpCommandParameter),
                typeof(object),
                typeof(HeaderNavigationPage));

        /// <summary>
        /// The default is an empty string. Hint shares the CurrentTitleChanged callback with this
        /// property.
        /// </summary>
        public static readonly BindableProperty TitleProperty =
           BindableProperty.Create(
               nameof(Title),
               typeof(string),
               typeof(HeaderNavigationPage),
               string.Empty, propertyChanged: CurrentTitleChanged);

        /// <summary>
        /// The default is an empty string, which the Image getter replaces with its fallback file
        /// name.
        /// </summary>
        public static readonly BindableProperty ImageProperty =
           BindableProperty.Create(
               nameof(Image),
               typeof(string),
               typeof(HeaderNavigationSignInUpPage),
               string.Empty, propertyChanged: CurrentImageChanged);

        public static readonly BindableProperty ShowTitleProperty =
           BindableProperty.Create(
               nameof(ShowTitle),
               typeof(bool),
               typeof(HeaderNavigationPage),
               defaultValue: true, propertyChanged: ShowTitleChanged);

        public static readonly BindableProperty HintProperty =
           BindableProperty.Create(
               nameof(Hint),
               typeof(string),
               typeof(HeaderNavigationPage),
               string.Empty, propertyChanged: CurrentTitleChanged);

        /// <summary>
        /// Starts at 1. Any int is accepted, because nothing here checks the range.
        /// </summary>
        public static readonly BindableProperty CurrentStepProperty =
            BindableProperty.Create(
                nameof(CurrentStep),
                typeof(int),
                typeof(HeaderNavigationPage),
                defaultValue: 1,
                propertyChanged: CurrentStepChanged);

        /// <summary>
        /// Starts at true, so SetBackground runs only after the value actually changes. The
        /// background declared in XAML stays as it is until then.
        /// </summary>
        public static readonly BindableProperty IsBackgroundVisibleProperty =
            BindableProperty.Create(
                nameof(IsBackgroundVisible),
                typeof(bool),
                typeof(HeaderNavigationPage),
                defaultValue: true,
                propertyChanged: CurrentIsBackgroundVisibleChanged);

        public static readonly BindableProperty IsAccessibleProperty =
           BindableProperty.Create(
               nameof(IsAccessible),
               typeof(bool),
               typeof(HeaderNavigationPage),
               defaultValue: true);
               
        public static readonly BindableProperty IsHelpVisibleProperty =
           BindableProperty.Create(
               nameof(IsHelpVisible),
               typeof(bool),
               typeof(HeaderNavigationPage),
               defaultValue: true);

        public static readonly BindableProperty ShouldFocusToTitleProperty =
           BindableProperty.Create(
               nameof(ShouldFocusToTitle),
               typeof(bool),
               typeof(HeaderNavigationPage),
               defaultValue: true);

        public static readonly BindableProperty ShowsProgressProperty =
           BindableProperty.Create(
               nameof(ShowsProgress),
               typeof(bool),
               typeof(HeaderNavigationPage),
               defaultValue: true, propertyChanged: ShowProgressChanged);

        public static readonly BindableProperty ShowImageProperty =
           BindableProperty.Create(
               nameof(ShowImage),
               typeof(bool),
               typeof(HeaderNavigationPage),
               defaultValue: true, propertyChanged: ShowImageChanged);

        public static readonly BindableProperty UseSafeAreaProperty =
            BindableProperty.Create(
                nameof(UseSafeArea),
                typeof(bool),
                typeof(HeaderNavigationPage),
                defaultValue: true,
                propertyChanged: UseSafeAreaChanged);

        /// <summary>
        /// Defaults to Modal when a page sets no mode.
        /// </summary>
        public static readonly BindableProperty NavigationModeProperty =
            BindableProperty.Create(
                nameof(NavigationMode),
                typeof(HeaderNavigationMode),
                typeof(HeaderNavigationPage),
                defaultValue: HeaderNavigationMode.Modal);

        private static void CurrentStepChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (HeaderNavigationPage)bindable;
        }

        private static void ShowProgressChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (HeaderNavigationPage)bindable;
        }

        private static void ShowTitleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (HeaderNavigationPage)bindable;
        }

        private static void ShowImageChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (HeaderNavigationPage)bindable;
        }

        private static void UseSafeAreaChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (HeaderNavigationPage)bindable;
        }

        /// <summary>
        /// SetValue raises this callback, so the background is updated whether the value comes from
        /// the CLR setter, a binding or a style.
        /// </summary>
        private static void CurrentIsBackgroundVisibleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (HeaderNavigationPage)bindable;
            control.SetBackground();
        }

        private static void CurrentTitleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (HeaderNavigationPage)bindable;
        }

        private static void CurrentImageChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (HeaderNavigationPage)bindable;
        }

        /// <summary>
        /// Builds the control, fills in the localized text and starts listening for language
        /// changes.
        /// </summary>
        public HeaderNavigationPage()
		{
			// This must run before UpdateControls, because Label_Help is created by the XAML
			// loader. Running UpdateControls first would dereference a null label.
			InitializeComponent();

            UpdateControls();

            // The subscription uses the string "FromAllPages" as its subscriber object and listens
            // for "ChangeLanguage" messages whose sender is a string. Each such message refreshes
            // the localized help text.
            MessagingCenter.Subscribe<string>("FromAllPages", "ChangeLanguage", (s) =>
            {
                UpdateControls();
            });
        }

        /// <summary>
        /// The argument s is ignored. The label reads AppResources again, so it picks up whatever
        /// culture is current at the time of the call.
        /// </summary>
        private void UpdateControls(object s = null)
        {
            Label_Help.Text = AppResources.Accessibility_Transfer_HelpButton;
        }

        /// <summary>
        /// Hands layout straight to the base PancakeView without adding any behavior.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
        }

        public ICommand CloseCommand
        {
            get => (ICommand)GetValue(CloseCommandProperty);
            set => SetValue(CloseCommandProperty, value);
        }

        public object CloseCommandParameter
        {
            get => GetValue(CloseCommandParameterProperty);
            set => SetValue(CloseCommandParameterProperty, value);
        }

        public ICommand HelpCommand
        {
            get => (ICommand)GetValue(HelpCommandProperty);
            set => SetValue(HelpCommandProperty, value);
        }

        public object HelpCommandParameter
        {
            get => GetValue(HelpCommandParameterProperty);
            set => SetValue(HelpCommandParameterProperty, value);
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            // Xamarin bindings call SetValue directly and skip this setter. UpdateControls
            // therefore runs only when Title is assigned in code.
            set
            {
                SetValue(TitleProperty, value);
                UpdateControls();
            }
        }

        public string Image
        {
            get
            {
                // An unset or empty value is replaced by the fallback. For example, with Image
                // left at "", the getter returns "ic_close.png"; with Image set to "ic_back.png",
                // it returns that value unchanged.
                return !string.IsNullOrEmpty((string)GetValue(ImageProperty)) ? (string)GetValue(ImageProperty) : "ic_close.png";
            }
            set => SetValue(ImageProperty, value);
        }

        public bool ShowTitle
		{
			get => (bool)GetValue(ShowTitleProperty);
			set => SetValue(ShowTitleProperty, value);
		}

        public bool ShowsProgress
        {
            get => (bool)GetValue(ShowsProgressProperty);
            set => SetValue(ShowsProgressProperty, value);
        }

        public bool ShowImage
        {
            get => (bool)GetValue(ShowImageProperty);
            set => SetValue(ShowImageProperty, value);
        }

        public bool UseSafeArea
        {
            get => (bool)GetValue(UseSafeAreaProperty);
            // The padding logic runs only through this CLR setter, not when the value arrives by
            // binding.
            set
            {
                SetValue(UseSafeAreaProperty, value);
                var padding = Padding;
                // The padding is changed only on iOS and only while the top padding is still 0.
                // Once a nonzero top has been applied, later assignments leave Padding as it is.
                if (padding.Top == 0 && Device.RuntimePlatform == Device.iOS)
                {
                    // The whole Thickness is replaced, so left, right and bottom become 0. The top
                    // becomes AppShell.PaddingTopHeader when the value is true, and 0 otherwise.
                    Padding = new Thickness(0, value ? AppShell.PaddingTopHeader : 0, 0, 0);
                }
            }
        }

        public int CurrentStep
        {
            get => (int)GetValue(CurrentStepProperty);
            set => SetValue(CurrentStepProperty, value);
        }

        public bool IsBackgroundVisible
        {
            get => (bool)GetValue(IsBackgroundVisibleProperty);
            set => SetValue(IsBackgroundVisibleProperty, value);
        }

        public string Hint
        {
            get => (string)GetValue(HintProperty);
            set => SetValue(HintProperty, value);
        }

        public bool IsAccessible
        {
            get => (bool)GetValue(IsAccessibleProperty);
            set => SetValue(IsAccessibleProperty, value);
        }
        public bool IsHelpVisible
        {
            get => (bool)GetValue(IsHelpVisibleProperty);
            set => SetValue(IsHelpVisibleProperty, value);
        }

        public bool ShouldFocusToTitle
        {
            get => (bool)GetValue(ShouldFocusToTitleProperty);
            set => SetValue(ShouldFocusToTitleProperty, value);
        }

        public HeaderNavigationMode NavigationMode
        {
            get => (HeaderNavigationMode)GetValue(NavigationModeProperty);
            set => SetValue(NavigationModeProperty, value);
        }

        private void SetBackground()
        {
            // When the background is hidden, both the gradient stops and the solid color are
            // cleared, and either one alone would still be drawn. When the value becomes true
            // again, this method restores nothing.
            if (!IsBackgroundVisible)
            {
                BackgroundGradientStops = new Xamarin.Forms.PancakeView.GradientStopCollection();
                BackgroundColor = Color.Transparent;
            }
        }

        /// <summary>
        /// Moves each rectangle into the "Filled" or "Empty" visual state. Those states must be
        /// defined on the rectangles. GoToState only returns false for a missing state and does not
        /// throw, so a missing state changes nothing.
        /// </summary>
        private void UpdateVisibility(Xamarin.Forms.Shapes.Rectangle[] activeRectangles, Xamarin.Forms.Shapes.Rectangle[] inactiveRectangles)
        {
            foreach (var rectangle in activeRectangles)
            {
                VisualStateManager.GoToState(rectangle, "Filled");
            }

            foreach (var rectangle in inactiveRectangles)
            {
                VisualStateManager.GoToState(rectangle, "Empty");
            }
        }

        private void Help_Tapped(object sender, System.EventArgs e)
        {
            // The null check means a tap does nothing when no HelpCommand is bound. The command is
            // executed with a null argument, and CanExecute is not consulted.
            if (HelpCommand != null)
                HelpCommand.Execute(null);
        }
    }
}
