/*
 * A header view built on PancakeView that holds a localized help label and six step shapes,
 * configured through bindable properties. Only the CLR setters for Title, UseSafeArea and
 * CurrentStep do extra work: they refresh the help text, add iOS top padding or repaint the step
 * fills. Values written straight through SetValue, as bindings do, skip that work and only reach
 * the change callbacks. Of those callbacks, only the IsBackgroundVisible one acts, by clearing the
 * background. The constructor loads the XAML tree, sets the help label text and refreshes it
 * whenever a "ChangeLanguage" message with a string sender is published.
 */
using System.Windows.Input;
using BeldaRo.Enums;
using BeldaRo.Localization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Controls
{
    /// <summary>
    /// Page to show multi-step header
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HeaderNavigationOnHoldPage : Xamarin.Forms.PancakeView.PancakeView
    {
        /// <summary>
        /// In this class only Help_Tapped reads any of these four commands and parameters, and it
        /// reads just HelpCommand; none of them has a default or a change callback.
        /// </summary>
        public static readonly BindableProperty CloseCommandProperty = BindableProperty.Create(nameof(CloseCommand), typeof(ICommand), typeof(HeaderNavigationOnHoldPage));
        public static readonly BindableProperty CloseCommandParameterProperty = BindableProperty.Create(nameof(CloseCommandParameter), typeof(object), typeof(HeaderNavigationOnHoldPage));
        public static readonly BindableProperty HelpCommandProperty = BindableProperty.Create(nameof(HelpCommand), typeof(ICommand), typeof(HeaderNavigationOnHoldPage));
        public static readonly BindableProperty HelpCommandParameterProperty = BindableProperty.Create(nameof(HelpCommandParameter), typeof(object), typeof(HeaderNavigationOnHoldPage));
        /// <summary>
        /// Defaults to an empty string, and its change callback only casts the sender, so the text
        /// refresh comes from the Title setter alone.
        /// </summary>
        public static readonly BindableProperty TitleProperty =
                            BindableProperty.Create(
                              propertyName: nameof(Title),
                              returnType: typeof(string),
                              declaringType: typeof(HeaderNavigationOnHoldPage),
                              defaultValue: string.Empty,
                              propertyChanged: CurrentTitleChanged);

        /// <summary>
        /// The stored default is an empty string, so until a non-empty value is set, the Image
        /// getter returns its fallback file name instead.
        /// </summary>
        public static readonly BindableProperty ImageProperty =
                    BindableProperty.Create(
                              propertyName: nameof(Image),
                              returnType: typeof(string),
                              declaringType: typeof(HeaderNavigationOnHoldPage),
                              defaultValue: string.Empty,
                              propertyChanged: CurrentImageChanged);

        /// <summary>
        /// Shares CurrentTitleChanged with Title, which means a Hint change does no more than a
        /// Title change made through SetValue.
        /// </summary>
        public static readonly BindableProperty HintProperty =
                    BindableProperty.Create(
                              propertyName: nameof(Hint),
                              returnType: typeof(string),
                              declaringType: typeof(HeaderNavigationOnHoldPage),
                              defaultValue: string.Empty,
                              propertyChanged: CurrentTitleChanged);

        /// <summary>
        /// The default of 1 is only stored: segment fills are painted by the CurrentStep setter, so
        /// a header whose step is never assigned keeps the fills its XAML style gives.
        /// </summary>
        public static readonly BindableProperty CurrentStepProperty =
                    BindableProperty.Create(
                              propertyName: nameof(CurrentStep),
                              returnType: typeof(int),
                              declaringType: typeof(HeaderNavigationOnHoldPage),
                              defaultValue: 1,
                              propertyChanged: CurrentStepChanged);

        /// <summary>
        /// The callback fires only when the value changes, so a header that is never set to false
        /// keeps the background its XAML defines.
        /// </summary>
        public static readonly BindableProperty IsBackgroundVisibleProperty =
                    BindableProperty.Create(
                              propertyName: nameof(IsBackgroundVisible),
                              returnType: typeof(bool),
                              declaringType: typeof(HeaderNavigationOnHoldPage),
                              defaultValue: true,
                              propertyChanged: CurrentIsBackgroundVisibleChanged);

        /// <summary>
        /// This property and the next two have no change callback; their values are only stored for
        /// whatever reads or binds them.
        /// </summary>
        public static readonly BindableProperty IsAccessibleProperty =
                    BindableProperty.Create(
                              propertyName: nameof(IsAccessible),
                              returnType: typeof(bool),
                              declaringType: typeof(HeaderNavigationOnHoldPage),
                              defaultValue: true);

        public static readonly BindableProperty IsHelpVisibleProperty =
            BindableProperty.Create(
                              propertyName: nameof(IsHelpVisible),
                              returnType: typeof(bool),
                              declaringType: typeof(HeaderNavigationOnHoldPage),
                              defaultValue: true);

        public static readonly BindableProperty ShouldFocusToTitleProperty =
            BindableProperty.Create(
                              propertyName: nameof(ShouldFocusToTitle),
                              returnType: typeof(bool),
                              declaringType: typeof(HeaderNavigationOnHoldPage),
                              defaultValue: true);

        /// <summary>
        /// Defaults to false; ShowProgressChanged reacts to changes but only casts the sender.
        /// </summary>
        public static readonly BindableProperty ShowsProgressProperty =
                    BindableProperty.Create(
                              propertyName: nameof(ShowsProgress),
                              returnType: typeof(bool),
                              declaringType: typeof(HeaderNavigationOnHoldPage),
                              defaultValue: false,
                              propertyChanged: ShowProgressChanged);

        /// <summary>
        /// Because true is already the default, the iOS padding logic in the UseSafeArea setter
        /// runs only when the property is assigned explicitly.
        /// </summary>
        public static readonly BindableProperty UseSafeAreaProperty =
                    BindableProperty.Create(
                              propertyName: nameof(UseSafeArea),
                              returnType: typeof(bool),
                              declaringType: typeof(HeaderNavigationPage),
                              defaultValue: true,
                              propertyChanged: UseSafeAreaChanged);

        /// <summary>
        /// Defaults to Modal and is not read anywhere in this class.
        /// </summary>
        public static readonly BindableProperty NavigationModeProperty =
            BindableProperty.Create(
                              propertyName: nameof(NavigationMode),
                              returnType: typeof(HeaderNavigationMode),
                              declaringType: typeof(HeaderNavigationOnHoldPage),
                              defaultValue: HeaderNavigationMode.Modal);

        /// <summary>
        /// Command to execute when cancel button is tapped
        /// </summary>
        public ICommand CloseCommand
        {
            get => (ICommand)GetValue(CloseCommandProperty);
            set => SetValue(CloseCommandProperty, value);
        }

        /// <summary>
        /// Parameter to pass in CloseCommand
        /// </summary>
        public object CloseCommandParameter
        {
            get => GetValue(CloseCommandParameterProperty);
            set => SetValue(CloseCommandParameterProperty, value);
        }

        /// <summary>
        /// Command to execute when help button is tapped
        /// </summary>
        public ICommand HelpCommand
        {
            get => (ICommand)GetValue(HelpCommandProperty);
            set => SetValue(HelpCommandProperty, value);
        }

        /// <summary>
        /// Parameter to pass in HelpCommand
        /// </summary>
        public object HelpCommandParameter
        {
            get => GetValue(HelpCommandParameterProperty);
            set => SetValue(HelpCommandParameterProperty, value);
        }

        /// <summary>
        /// Page Title
        /// </summary>
        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set
            {
                SetValue(TitleProperty, value);
                // Runs after the store, so the help label text is refreshed on each direct
                // assignment to Title, even when the value is unchanged.
                UpdateControls();
            }
        }

        /// <summary>
        /// Header title image
        /// </summary>
        public string Image
        {
            get
            {
                // Null and empty both fall through to the fallback, so callers never get an empty
                // string. Bindings to ImageProperty see the raw stored value, not the fallback.
                if (!string.IsNullOrEmpty((string)GetValue(ImageProperty)))
                    return (string)GetValue(ImageProperty);
                return "ic_close.png";
            }
            set => SetValue(ImageProperty, value);
        }

        /// <summary>
        /// Show the header progress
        /// </summary>
        public bool ShowsProgress
        {
            get => (bool)GetValue(ShowsProgressProperty);
            set => SetValue(ShowsProgressProperty, value);
        }

        /// <summary>
        /// Apply the top safe area padding on iOS
        /// </summary>
        public bool UseSafeArea
        {
            get => (bool)GetValue(UseSafeAreaProperty);
            set
            {
                SetValue(UseSafeAreaProperty, value);
                // Padding is a struct, so this reads a copy whose Top is only checked, not
                // changed.
                var padding = Padding;
                // Padding is written only on iOS and only while the top is exactly 0. For example,
                // a first assignment of true sets the top to AppShell.PaddingTopHeader. Once the
                // top is non-zero, later assignments leave it as it is, and so does any explicit
                // top padding set in XAML.
                if (padding.Top == 0 && Device.RuntimePlatform == Device.iOS)
                    this.Padding = new Thickness(0, value ? AppShell.PaddingTopHeader : 0, 0, 0);
            }
        }

        /// <summary>
        /// Set current progress step
        /// </summary>
        public int CurrentStep
        {
            get => (int)GetValue(CurrentStepProperty);
            set
            {
                // Step n paints segments 1 to n white and segment n+1 FunGreen. For example, step
                // 3 gives white, white, white, FunGreen, then segments 5 and 6 back to their style
                // fill. Step 6 has no next segment to highlight. Values outside 1 to 6 change no
                // fill but are still stored below.
                if (value >= 1 && value <= 6)
                    foreach (var step in new[] { step1, step2, step3, step4, step5, step6 })
                        step.ClearValue(Xamarin.Forms.Shapes.Shape.FillProperty);
                switch (value)
                {
                    case 1:
                        step1.Fill = Brush.White;
                        // The FunGreen resource must exist and hold a Color. A missing key makes
                        // the dictionary lookup throw, and a value of another type makes the cast
                        // throw, before the step is stored. A new brush is built on each call.
                        step2.Fill = new SolidColorBrush((Color)Application.Current.Resources["FunGreen"]);
                        break;
                    case 2:
                        step2.Fill = step1.Fill = Brush.White;
                        step3.Fill = new SolidColorBrush((Color)Application.Current.Resources["FunGreen"]);
                        break;
                    case 3:
                        step3.Fill = step2.Fill = step1.Fill = Brush.White;
                        step4.Fill = new SolidColorBrush((Color)Application.Current.Resources["FunGreen"]);
                        break;
                    case 4:
                        step4.Fill = step3.Fill = step2.Fill = step1.Fill = Brush.White;
                        step5.Fill = new SolidColorBrush((Color)Application.Current.Resources["FunGreen"]);
                        break;
                    case 5:
                        step5.Fill = step4.Fill = step3.Fill = step2.Fill = step1.Fill = Brush.White;
                        step6.Fill = new SolidColorBrush((Color)Application.Current.Resources["FunGreen"]);
                        break;
                    case 6:
                        step6.Fill = step5.Fill = step4.Fill = step3.Fill = step2.Fill = step1.Fill = Brush.White;
                        break;
                }
                // The store comes after the repaint, so CurrentStepChanged only runs once the
                // fills are in place. Assigning the same step again repaints the shapes, but
                // SetValue raises no change for an equal value.
                SetValue(CurrentStepProperty, value);
            }
        }

        /// <summary>
        /// Determines whether the background of the header will be visible or not
        /// </summary>
        public bool IsBackgroundVisible
        {
            get => (bool)GetValue(IsBackgroundVisibleProperty);
            set => SetValue(IsBackgroundVisibleProperty, value);
        }

        /// <summary>
        /// Page Title hint determines which string is to be use for change page accesibility focus
        /// </summary>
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

        /// <summary>
        /// Boolean value to set visibility Help button
        /// </summary>
        public bool IsHelpVisible
        {
            get => (bool)GetValue(IsHelpVisibleProperty);
            set => SetValue(IsHelpVisibleProperty, value);
        }

        /// <summary>
        /// Boolean value to set focus accessibility to the title sub header or not
        /// </summary>
        public bool ShouldFocusToTitle
        {
            get => (bool)GetValue(ShouldFocusToTitleProperty);
            set => SetValue(ShouldFocusToTitleProperty, value);
        }

        /// <summary>
        /// Determine what page is setting the header
        /// </summary>
        public HeaderNavigationMode NavigationMode
        {
            get => (HeaderNavigationMode)GetValue(NavigationModeProperty);
            set => SetValue(NavigationModeProperty, value);
        }

        public HeaderNavigationOnHoldPage()
        {
            InitializeComponent();
            UpdateControls();


            // The subscriber key is the literal string rather than this instance. The lambda
            // captures this header, so each header built by this constructor adds a callback that
            // refreshes its own help label on every matching message.
            MessagingCenter.Subscribe<string>("FromAllPages",
                                          "ChangeLanguage",
                                          s => UpdateControls());
        }


        /// <summary>
        /// The optional argument is ignored, so the method can be called with or without one. It
        /// only copies the localized help text into the label; Title and Image are not pushed to
        /// any control here.
        /// </summary>
        private void UpdateControls(object s = null)
        {
            Label_Help.Text = AppResources.Accessibility_Transfer_HelpButton;
        }

        /// <summary>
        /// Defers entirely to the base layout; there is no size-dependent logic.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
        }

        /// <summary>
        /// This callback and the other callbacks below that are shaped like it only cast the sender
        /// and discard the result, so changes to CurrentStep, ShowsProgress, UseSafeArea, Title,
        /// Hint and Image do nothing beyond what their setters do.
        /// </summary>
        private static void CurrentStepChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var _ = (HeaderNavigationOnHoldPage)bindable;
        }

        private static void ShowProgressChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var _ = (HeaderNavigationOnHoldPage)bindable;
        }

        private static void UseSafeAreaChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var _ = (HeaderNavigationOnHoldPage)bindable;
        }

        /// <summary>
        /// This is the only change callback with an effect: every change of IsBackgroundVisible
        /// calls SetBackground on the header.
        /// </summary>
        private static void CurrentIsBackgroundVisibleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((HeaderNavigationOnHoldPage)bindable).SetBackground();
        }

        private static void CurrentTitleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var _ = (HeaderNavigationOnHoldPage)bindable;
        }

        private static void CurrentImageChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var _ = (HeaderNavigationOnHoldPage)bindable;
        }

        private void SetBackground()
        {
            // Acts only when hiding: it swaps in an empty gradient collection and a transparent
            // colour. Turning visibility back on restores neither, so the earlier background stays
            // gone.
            if (!IsBackgroundVisible)
            {
                this.BackgroundGradientStops = new Xamarin.Forms.PancakeView.GradientStopCollection();
                this.BackgroundColor = Color.Transparent;
            }
        }

        /// <summary>
        /// Moves each shape into the "Filled" or "Empty" visual state. This changes their look only
        /// if their style defines states with those names; otherwise VisualStateManager.GoToState
        /// returns false and nothing changes. Fill values set directly by the CurrentStep setter
        /// still override style setters.
        /// </summary>
        private void UpdateVisibility(Xamarin.Forms.Shapes.Rectangle[] activeRectangles, Xamarin.Forms.Shapes.Rectangle[] inactiveRectangles)
        {
            foreach (var item in activeRectangles)
            {
                VisualStateManager.GoToState(item, "Filled");
            }

            foreach (var item in inactiveRectangles)
            {
                VisualStateManager.GoToState(item, "Empty");
            }
        }

        private void Help_Tapped(object sender, System.EventArgs e)
        {
            // A tap with no bound command does nothing. When a command is set, it is executed with
            // a null argument and CanExecute is not consulted.
            if (HelpCommand != null)
            {
                HelpCommand.Execute(null);
            }
        }
    }
}
