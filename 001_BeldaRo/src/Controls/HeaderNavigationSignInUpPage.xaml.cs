/*
 * A header bar for a multi-step sign-in or sign-up flow, drawn on a PancakeView. It exposes
 * two-way bindable properties for close and help commands, a cancel image, six step rectangles and
 * layout switches. Property-changed callbacks and CLR setters push those values onto elements
 * named in the XAML (cancelButtonLabel, step1 to step6, contentNavigation and the help labels). A
 * binding writes through SetValue and skips the CLR setter, so logic that lives only in a setter
 * runs just for values assigned in code. The constructor loads the localized help texts and
 * reloads them whenever a language-change message arrives.
 */
using System;
using System.Windows.Input;
using BeldaRo.Localization;
using BeldaRo.Styles;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HeaderNavigationSignInUpPage : PancakeView
    {
        /// <summary>
        /// Read by cancelButton_Clicked, which executes the command with a null argument.
        /// CloseCommandParameter is stored here, but nothing shown in this class reads it.
        /// </summary>
        public static readonly BindableProperty CloseCommandProperty = BindableProperty.Create(nameof(CloseCommand), typeof(ICommand), typeof(HeaderNavigationSignInUpPage), default(ICommand), BindingMode.TwoWay);
        public static readonly BindableProperty CloseCommandParameterProperty = BindableProperty.Create(nameof(CloseCommandParameter), typeof(object), typeof(HeaderNavigationSignInUpPage), default(object), BindingMode.TwoWay);

        /// <summary>
        /// Read by Help_Tapped, which also passes null. HelpCommandParameter is kept only as a
        /// bindable value.
        /// </summary>
        public static readonly BindableProperty HelpCommandProperty = BindableProperty.Create(nameof(HelpCommand), typeof(ICommand), typeof(HeaderNavigationSignInUpPage), default(ICommand), BindingMode.TwoWay);
        public static readonly BindableProperty HelpCommandParameterProperty = BindableProperty.Create(nameof(HelpCommandParameter), typeof(object), typeof(HeaderNavigationSignInUpPage), default(object), BindingMode.TwoWay);

        /// <summary>
        /// Its changed callback only casts the bindable. The help labels are reloaded only when
        /// Title is assigned through the CLR setter, not when a binding sets it.
        /// </summary>
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(HeaderNavigationSignInUpPage), string.Empty, BindingMode.TwoWay, propertyChanged: CurrentTitleChanged);
        /// <summary>
        /// CurrentImageChanged runs on every change, so a bound image still toggles the cancel
        /// button's visibility.
        /// </summary>
        public static readonly BindableProperty ImageProperty = BindableProperty.Create(nameof(Image), typeof(string), typeof(HeaderNavigationSignInUpPage), string.Empty, BindingMode.TwoWay, propertyChanged: CurrentImageChanged);
        public static readonly BindableProperty HintProperty = BindableProperty.Create(nameof(Hint), typeof(string), typeof(HeaderNavigationSignInUpPage), string.Empty, BindingMode.TwoWay, propertyChanged: CurrentTitleChanged);
        /// <summary>
        /// Starts at 1. CurrentStepChanged routes every new value through the CLR setter so the
        /// step rectangles get repainted.
        /// </summary>
        public static readonly BindableProperty CurrentStepProperty = BindableProperty.Create(nameof(CurrentStep), typeof(int), typeof(HeaderNavigationSignInUpPage), 1, BindingMode.TwoWay, propertyChanged: CurrentStepChanged);
        /// <summary>
        /// Defaults to true. A change calls SetBackground, which acts only on false.
        /// </summary>
        public static readonly BindableProperty IsBackgroundVisibleProperty = BindableProperty.Create(nameof(IsBackgroundVisible), typeof(bool), typeof(HeaderNavigationSignInUpPage), true, BindingMode.TwoWay, propertyChanged: CurrentIsBackgroundVisibleChanged);
        public static readonly BindableProperty IsAccessibleProperty = BindableProperty.Create(nameof(IsAccessible), typeof(bool), typeof(HeaderNavigationSignInUpPage), true, BindingMode.TwoWay);
        public static readonly BindableProperty IsHelpVisibleProperty = BindableProperty.Create(nameof(IsHelpVisible), typeof(bool), typeof(HeaderNavigationSignInUpPage), true, BindingMode.TwoWay);
        public static readonly BindableProperty ShouldFocusToTitleProperty = BindableProperty.Create(nameof(ShouldFocusToTitle), typeof(bool), typeof(HeaderNavigationSignInUpPage), true, BindingMode.TwoWay);
        public static readonly BindableProperty ShowsProgressProperty = BindableProperty.Create(nameof(ShowsProgress), typeof(bool), typeof(HeaderNavigationSignInUpPage), false, BindingMode.TwoWay, propertyChanged: ShowProgressChanged);
        /// <summary>
        /// The callback does nothing, so the iOS top padding is applied only by the CLR setter.
        /// </summary>
        public static readonly BindableProperty UseSafeAreaProperty = BindableProperty.Create(nameof(UseSafeArea), typeof(bool), typeof(HeaderNavigationPage), true, BindingMode.TwoWay, propertyChanged: UseSafeAreaChanged);
        public static readonly BindableProperty NavigationModeProperty = BindableProperty.Create(nameof(NavigationMode), typeof(Enums.HeaderNavigationMode), typeof(HeaderNavigationSignInUpPage), Enums.HeaderNavigationMode.Modal, BindingMode.TwoWay);
        /// <summary>
        /// The callback does nothing. Resizing contentNavigation happens in the CLR getter and
        /// setter.
        /// </summary>
        public static readonly BindableProperty ShowAsTextProperty = BindableProperty.Create(nameof(ShowAsText), typeof(bool), typeof(HeaderNavigationSignInUpPage), false, BindingMode.TwoWay, propertyChanged: ShowAsTextChanged);
        public static readonly BindableProperty TextToShowProperty = BindableProperty.Create(nameof(TextToShow), typeof(string), typeof(HeaderNavigationSignInUpPage), string.Empty, BindingMode.TwoWay, propertyChanged: TextToShowChanged);

        /// <summary>
        /// Calling the setter repaints the rectangles. Its SetValue stores the value already held,
        /// so Xamarin.Forms raises no second change and the callback does not run again.
        /// </summary>
        static void CurrentStepChanged(BindableObject bindable, object oldValue, object newValue)
        {
            HeaderNavigationSignInUpPage page = (HeaderNavigationSignInUpPage)bindable;
            // A value set from XAML or a binding paints the steps as the setter does.
            page.CurrentStep = (int)newValue;
        }

        static void ShowProgressChanged(BindableObject bindable, object oldValue, object newValue)
        {
            HeaderNavigationSignInUpPage page = (HeaderNavigationSignInUpPage)bindable;
        }
        static void UseSafeAreaChanged(BindableObject bindable, object oldValue, object newValue)
        {
            HeaderNavigationSignInUpPage page = (HeaderNavigationSignInUpPage)bindable;
        }

        /// <summary>
        /// Keeps the background in line with IsBackgroundVisible for values set from XAML or a
        /// binding.
        /// </summary>
        static void CurrentIsBackgroundVisibleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            HeaderNavigationSignInUpPage page = (HeaderNavigationSignInUpPage)bindable;
            page.SetBackground();
        }

        static void CurrentTitleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            HeaderNavigationSignInUpPage page = (HeaderNavigationSignInUpPage)bindable;
        }

        /// <summary>
        /// Reads page.Image through its getter, which turns a null or empty stored value into
        /// "ic_close.png". So "" shows the label, while "null" or "  " hides it.
        /// </summary>
        static void CurrentImageChanged(BindableObject bindable, object oldValue, object newValue)
        {
            HeaderNavigationSignInUpPage page = (HeaderNavigationSignInUpPage)bindable;

            page.cancelButtonLabel.IsVisible = !String.IsNullOrWhiteSpace(page.Image) && page.Image != "null";
        }

        static void ShowAsTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            HeaderNavigationSignInUpPage page = (HeaderNavigationSignInUpPage)bindable;
        }

        static void TextToShowChanged(BindableObject bindable, object oldValue, object newValue)
        {
            HeaderNavigationSignInUpPage page = (HeaderNavigationSignInUpPage)bindable;
        }

        /// <summary>
        /// InitializeComponent must run first, because UpdateControls writes to Label_Help and
        /// Label_Help2.
        /// </summary>
        public HeaderNavigationSignInUpPage()
        {
            InitializeComponent();

            // Listens for "ChangeLanguage" messages sent with a string sender and re-reads the
            // help texts in the new language.
            MessagingCenter.Subscribe<string>("FromAllPages", "ChangeLanguage", s => UpdateControls());
            UpdateControls();
        }

        /// <summary>
        /// Both help labels get the same localized text. Label_Help2 also gets it as its automation
        /// name and help text for screen readers. Called from the constructor, on language change
        /// and from the Title setter.
        /// </summary>
        private void UpdateControls(object s = null)
        {
            Label_Help.Text = AppResources.Accessibility_Transfer_HelpButton;
            Label_Help2.Text = AppResources.Accessibility_Transfer_HelpButton;

            Label_Help2.SetValue(AutomationProperties.NameProperty, AppResources.Accessibility_Transfer_HelpButton);
            Label_Help2.SetValue(AutomationProperties.HelpTextProperty, AppResources.Accessibility_Transfer_HelpButton);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
        }

        /// <summary>
        /// Handles only the hidden case: it clears the gradient stops and makes the color
        /// transparent. A true value changes nothing here.
        /// </summary>
        void SetBackground()
        {
            if (!IsBackgroundVisible)
            {
                BackgroundGradientStops = new Xamarin.Forms.PancakeView.GradientStopCollection();
                BackgroundColor = Color.Transparent;
            }
        }

        /// <summary>
        /// Moves each rectangle into the "Filled" or "Empty" visual state. Those states must be
        /// declared on the rectangles in XAML.
        /// </summary>
        private void UpdateVisibility(Xamarin.Forms.Shapes.Rectangle[] activeRectangles, Xamarin.Forms.Shapes.Rectangle[] inactiveRectangles)
        {
            foreach (var rectangle in activeRectangles)
                VisualStateManager.GoToState(rectangle, "Filled");
            foreach (var rectangle in inactiveRectangles)
                VisualStateManager.GoToState(rectangle, "Empty");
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
            set
            {
                SetValue(TitleProperty, value);
                UpdateControls();
            }
        }

        /// <summary>
        /// Every read also resets cancelButtonLabel's visibility from the raw stored value. A null
        /// or empty value returns "ic_close.png". Whitespace or "null" is returned as it is.
        /// </summary>
        public string Image
        {
            get
            {
                cancelButtonLabel.IsVisible = !String.IsNullOrWhiteSpace((string)GetValue(ImageProperty)) && (string)GetValue(ImageProperty) != "null";

                if (!string.IsNullOrEmpty((string)GetValue(ImageProperty)))
                    return (string)GetValue(ImageProperty);
                return "ic_close.png";
            }

            // SetValue runs CurrentImageChanged first. For null or "", that callback shows the
            // label, and the check below then hides it again.
            set
            {
                SetValue(ImageProperty, value);

                if (String.IsNullOrWhiteSpace((string)value) || (string)value == "null")
                    cancelButtonLabel.IsVisible = false;
            }
        }

        public bool ShowsProgress
        {
            get => (bool)GetValue(ShowsProgressProperty);
            set => SetValue(ShowsProgressProperty, value);
        }

        public bool UseSafeArea
        {
            get => (bool)GetValue(UseSafeAreaProperty);
            set
            {
                SetValue(UseSafeAreaProperty, value);
                // Applies only on iOS and only while the top padding is 0. After true sets it to
                // AppShell.PaddingTopHeader, a later false finds Top non-zero and leaves the
                // padding as it is.
                if (Padding.Top == 0 && Device.RuntimePlatform == Device.iOS)
                    Padding = new Thickness(0, (value) ? AppShell.PaddingTopHeader : 0, 0, 0);
            }
        }

        public int CurrentStep
        {
            get => (int)GetValue(CurrentStepProperty);
            set
            {
                // Step N fills rectangles 1 to N white and marks rectangle N+1 with the FunGreen
                // resource. For example, 3 gives steps 1 to 3 white, step 4 green, and steps 5 and
                // 6 keep whatever fill they already had. A value set from XAML or a binding comes
                // here through CurrentStepChanged.
                switch (value)
                {
                    case 1:
                        step1.Fill = Brush.White;
                        // "FunGreen" must exist in the application resources as a Color. Otherwise
                        // the lookup or the cast throws.
                        step2.Fill = new SolidColorBrush(((Color)Application.Current.Resources["FunGreen"]));
                        break;
                    case 2:
                        step2.Fill = step1.Fill = Brush.White;
                        step3.Fill = new SolidColorBrush(((Color)Application.Current.Resources["FunGreen"]));
                        break;
                    case 3:
                        step3.Fill = step2.Fill = step1.Fill = Brush.White;
                        step4.Fill = new SolidColorBrush(((Color)Application.Current.Resources["FunGreen"]));
                        break;
                    case 4:
                        step4.Fill = step3.Fill = step2.Fill = step1.Fill = Brush.White;
                        step5.Fill = new SolidColorBrush(((Color)Application.Current.Resources["FunGreen"]));
                        break;
                    case 5:
                        step5.Fill = step4.Fill = step3.Fill = step2.Fill = step1.Fill = Brush.White;
                        step6.Fill = new SolidColorBrush(((Color)Application.Current.Resources["FunGreen"]));
                        break;
                    // The last step has no next rectangle to mark, so all six become white.
                    case 6:
                        step6.Fill = step5.Fill = step4.Fill = step3.Fill = step2.Fill = step1.Fill = Brush.White;
                        break;
                }
                // Stored after painting, for any value. For example 0 or 7 repaints nothing but
                // still becomes CurrentStep.
                SetValue(CurrentStepProperty, value);
            }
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

        public Enums.HeaderNavigationMode NavigationMode
        {
            get => (Enums.HeaderNavigationMode)GetValue(NavigationModeProperty);
            set => SetValue(NavigationModeProperty, value);
        }

        /// <summary>
        /// Reading this property also resizes contentNavigation: true gives 80 wide by 65 high, and
        /// false gives 55 by 55. A value set by a binding takes effect the next time it is read.
        /// </summary>
        public bool ShowAsText
        {
            get
            {
                if ((bool)GetValue(ShowAsTextProperty))
                {
                    contentNavigation.HeightRequest = 65;
                    contentNavigation.WidthRequest = 80;
                }
                else
                {
                    contentNavigation.HeightRequest = 55;
                    contentNavigation.WidthRequest = 55;
                }
                
                return (bool)GetValue(ShowAsTextProperty);
            }

            // Applies the same two sizes right away when assigned in code.
            set
            {
                SetValue(ShowAsTextProperty, value);
                if (value)
                {
                    contentNavigation.HeightRequest = 65;
                    contentNavigation.WidthRequest = 80;
                }
                else
                {
                    contentNavigation.HeightRequest = 55;
                    contentNavigation.WidthRequest = 55;
                }
            }
        }

        public string TextToShow
        {
            get => (string)GetValue(TextToShowProperty);
            set => SetValue(TextToShowProperty, value);
        }

        /// <summary>
        /// Runs HelpCommand with a null argument when one is set. CanExecute is not checked before
        /// Execute.
        /// </summary>
        private void Help_Tapped(object sender, EventArgs e)
        {
            if (HelpCommand != null)
                HelpCommand.Execute(null);
        }

        /// <summary>
        /// Runs CloseCommand the same way, with null, and skips it when no command is bound.
        /// </summary>
        private void cancelButton_Clicked(object sender, EventArgs e)
        {
            if (CloseCommand != null)
                CloseCommand.Execute(null);
        }
    }
}
