/*
 * Builds a screen in code for entering and confirming a new password: a header, a bound status
 * message, two password entries with their own error icon and label, a show-passwords check box
 * and back and next buttons, all bound to a NewPasswordViewModel created as the binding context.
 * Focus, unfocus and text-change handlers toggle each field's error pair, asking the view model to
 * validate only when the field holds non-blank text. Back navigation is routed to the view model's
 * BackCommand through IBackPage. The ViewModel property works only after InitializeComponent has
 * set BindingContext, so the constructor calls that first.
 */
using System;
using System.Collections.Generic;
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BeldaRo.ViewModels;
using System.Threading.Tasks;
using BeldaRo.Views.Interface;
using BeldaRo.Controls;
using BeldaRo.CustomForms;
using BeldaRo.Enums;
using BeldaRo.Extensions;
using InputKitCheckBox = Plugin.InputKit.Shared.Controls.CheckBox;

namespace BeldaRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewPasswordPage : ContentPage, IBackPage
    {
        private HeaderNavigationSignInUpPage Header;
        private Label L1;
        private Label InformationRequiredLabel;
        private Label L2;
        private CustomEntry passwordEntry;
        private Image IconError;
        private Label ErrorLabel;
        private Label L3;
        private CustomEntry confirmPasswordEntry;
        private Image IconError2;
        private Label ErrorLabel2;
        private InputKitCheckBox C1;
        private NavigationButton SkipButton;
        private NavigationButton NextBtn;

        /// <summary>
        /// Before InitializeComponent runs, BindingContext is null, so this yields null and any
        /// member access on it throws.
        /// </summary>
        private NewPasswordViewModel ViewModel => (NewPasswordViewModel)BindingContext;

        /// <summary>
        /// FromMore tells the view model where to go once the password is changed. The previous
        /// step's loading is hidden once the page is built.
        /// </summary>
        public NewPasswordPage(bool fromMore = false)
        {
            // Has to come first, because it creates the view model that the next two lines write
            // to.
            InitializeComponent();
            ViewModel.FromMore = fromMore;
            ViewModel.Navigation = Navigation;
            UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// Pushes a fresh ErrorPage onto this page's navigation stack.
        /// </summary>
        async Task GoToErrorPage()
        {
            await Navigation.PushAsync(new ErrorPage());
        }

        private void passwordEntry_Focused(object sender, FocusEventArgs e)
        {
            try
            {
                IconError.IsVisible = false;
                ErrorLabel.IsVisible = false;
            }
            catch (Exception ex)
            {

            }
        }

        private void passwordEntry_Unfocused(object sender, FocusEventArgs e)
        {
            try
            {
                // Blank or whitespace-only text such as "   " hides the error without calling the
                // validator.
                if (string.IsNullOrEmpty(ViewModel.PasswordEntry) || string.IsNullOrWhiteSpace(ViewModel.PasswordEntry))
                {
                    IconError.IsVisible = false;
                    ErrorLabel.IsVisible = false;
                }
                else
                {
                    // The validator's result is applied only while PasswordReturn is true.
                    // Otherwise the icon and label keep the state the Focused handler left them
                    // in.
                    var respValidation = ViewModel.ValidatePasswordEntry();
                    if(ViewModel.PasswordReturn)
                    {
                        // The error shows when the validator returns true, so true here means the
                        // password was rejected.
                        IconError.IsVisible = respValidation;
                        ErrorLabel.IsVisible = respValidation;
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void confirmPasswordEntry_Focused(object sender, FocusEventArgs e)
        {
            try
            {
                IconError2.IsVisible = false;
                ErrorLabel2.IsVisible = false;
            }
            catch (Exception ex)
            {

            }
        }

        private void confirmPasswordEntry_Unfocused(object sender, FocusEventArgs e)
        {
            try
            {
                // Mirrors the password field: blank text hides the mismatch error, and non-blank
                // text is validated and shown only while ConfirmPasswordReturn is true.
                if (string.IsNullOrEmpty(ViewModel.PasswordConfirmEntry) || string.IsNullOrWhiteSpace(ViewModel.PasswordConfirmEntry))
                {
                    IconError2.IsVisible = false;
                    ErrorLabel2.IsVisible = false;
                }
                else
                {
                    var respValidation = ViewModel.ValidateConfirmPasswordEntry();
                    if(ViewModel.ConfirmPasswordReturn)
                    {
                        IconError2.IsVisible = respValidation;
                        ErrorLabel2.IsVisible = respValidation;
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Typing non-blank text clears a shown error while PasswordReturn is set. Clearing the
        /// field leaves the error as it was until the field loses focus.
        /// </summary>
        private void passwordEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.NewTextValue) && !string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                if(ViewModel.PasswordReturn)
                {
                    IconError.IsVisible = false;
                    ErrorLabel.IsVisible = false;
                }
                
            }
        }

        private void confirmPasswordEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.NewTextValue) && !string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                if(ViewModel.ConfirmPasswordReturn)
                {
                    IconError2.IsVisible = false;
                    ErrorLabel2.IsVisible = false;
                }
            }
        }

        /// <summary>
        /// One box shows or masks both password fields.
        /// </summary>
        private void CheckBox_CheckChanged(object sender, EventArgs e)
        {
            var checkboxView = sender as InputKitCheckBox;
            checkboxView.BoxBackgroundColor = checkboxView.IsChecked ? (Color)Application.Current.Resources["Apple"] : Color.Transparent;
            checkboxView.BorderColor = checkboxView.IsChecked ? (Color)Application.Current.Resources["Apple"] : (Color)Application.Current.Resources["SecondaryColor"];
            // Checked means the passwords are shown, so masking is the inverse of IsChecked on
            // both entries.
            passwordEntry.IsPassword = !checkboxView.IsChecked;
            confirmPasswordEntry.IsPassword = !checkboxView.IsChecked;
        }

        /// <summary>
        /// Both flags are false, so back goes through executeGoBack and the view model's
        /// BackCommand.
        /// </summary>
        public Dictionary<string, bool> isDefaultGoBack()
        {
            // A new dictionary is built on each call, so callers cannot change what later calls
            // return.
            return new Dictionary<string, bool>()
            {
                { "defaultGoBack", false }, { "exceptionGoBack", false }
            };
        }

        public void executeGoBack()
        {
            // Passes null as the command parameter, the same as the bound back button does.
            ViewModel.BackCommand.Execute(null);
        }

        /// <summary>
        /// BindingContext is set before any SetBinding call, and the ButtonsContainer style is
        /// added to the page resources before buttonsGrid looks it up. The root grid's rows are the
        /// header (auto), the scrolling form (star) and the buttons (auto).
        /// </summary>
        private void InitializeComponent()
        {
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            Shell.SetNavBarIsVisible(this, false);
            Shell.SetTabBarIsVisible(this, false);
            BindingContext = new NewPasswordViewModel();

            var buttonsContainer = new Style(typeof(Grid));
            buttonsContainer.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = GetResource("White80") });
            buttonsContainer.Setters.Add(new Setter { Property = Grid.ColumnSpacingProperty, Value = 16d });
            Resources.Add("ButtonsContainer", buttonsContainer);

            var rootGrid = new Grid
            {
                Margin = new Thickness(0),
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            Header = new HeaderNavigationSignInUpPage
            {
                Title = Translate("New_Password_Title")
            };
            Grid.SetRow(Header, 0);
            Header.SetBinding(HeaderNavigationSignInUpPage.HelpCommandProperty, "HelpCommand");
            Header.SetBinding(HeaderNavigationSignInUpPage.CloseCommandProperty, "CloseCommand");
            Header.SetValue(HeaderNavigationSignInUpPage.ImageProperty, "ic_close");
            AutomationProperties.SetIsInAccessibleTree(Header, false);
            Header.SetValue(HeaderNavigationSignInUpPage.ShowsProgressProperty, false);
            rootGrid.Children.Add(Header);

            var scrollView = new ScrollView();
            Grid.SetRow(scrollView, 1);

            var contentStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(20, 10, 20, 0)
            };

            L1 = new Label
            {
                Text = Translate("ResetPassword_Header"),
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                FontFamily = "MontserratBold",
                TextColor = (Color)GetResource("CharcoalGray"),
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
            };
            SetAccessibility(L1, "ResetPassword_Header");
            contentStack.Children.Add(L1);

            var errorMessageLabel = new Label
            {
                FontFamily = "MontserratSemiBold",
                FontSize = 16,
                HorizontalTextAlignment = TextAlignment.Center
            };
            AutomationProperties.SetIsInAccessibleTree(errorMessageLabel, true);
            errorMessageLabel.SetBinding(Label.TextProperty, "PasswordErrorMsg", BindingMode.TwoWay);
            errorMessageLabel.SetBinding(AutomationProperties.NameProperty, "PasswordErrorMsg", BindingMode.TwoWay);
            errorMessageLabel.SetBinding(AutomationProperties.HelpTextProperty, "PasswordErrorMsg", BindingMode.TwoWay);
            contentStack.Children.Add(new Frame
            {
                BackgroundColor = Color.FromHex("#F6FCF5"),
                CornerRadius = 8,
                Margin = new Thickness(5, 10, 5, 0),
                Padding = new Thickness(16, 5),
                HasShadow = false,
                Content = errorMessageLabel
            });

            InformationRequiredLabel = new Label
            {
                Style = (Style)GetResource("RequiredInformationStyle"),
                Text = Translate("Required_Information")
            };
            contentStack.Children.Add(InformationRequiredLabel);

            var passwordGrid = new Grid
            {
                Margin = new Thickness(0, 0, 0, -25),
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = new GridLength(30) }
                }
            };

            L2 = new Label
            {
                Text = Translate("SignIn_NewPasswordEntry_Title"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 10, 0, -15),
                FontFamily = "MontserratSemiBold",
                TextColor = (Color)GetResource("CharcoalGray"),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };
            SetAccessibility(L2, "SignIn_PasswordEntry_Title");
            Grid.SetRow(L2, 0);
            passwordGrid.Children.Add(L2);

            passwordEntry = new CustomEntry
            {
                IsPassword = true,
                BackgroundColor = Color.Transparent,
                HeightRequest = 50,
                Margin = new Thickness(0, 20, 0, 0),
                Placeholder = Translate("SignIn_PasswordEntry_Placeholder"),
                BorderColor = (Color)GetResource("CharcoalGray80"),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Entry)),
                FontFamily = "MontserratMedium",
                TextColor = (Color)GetResource("CharcoalGray80")
            };
            SetAccessibility(passwordEntry, "SignIn_PasswordEntry_Placeholder");
            passwordEntry.TextChanged += passwordEntry_TextChanged;
            passwordEntry.Focused += passwordEntry_Focused;
            passwordEntry.Unfocused += passwordEntry_Unfocused;
            passwordEntry.SetBinding(Entry.TextProperty, "PasswordEntry");
            passwordEntry.SetValue(CustomEntry.CornerRadiusProperty, 8);
            passwordEntry.SetValue(CustomEntry.BorderThicknessProperty, 1);
            Grid.SetRow(passwordEntry, 1);
            passwordGrid.Children.Add(passwordEntry);

            IconError = new Image
            {
                IsVisible = false,
                Source = "redExclamation",
                HeightRequest = 25,
                WidthRequest = 25,
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 22, 5, 0)
            };
            Grid.SetRow(IconError, 1);
            passwordGrid.Children.Add(IconError);

            ErrorLabel = new Label
            {
                IsVisible = false,
                TextColor = (Color)GetResource("Monza"),
                Text = Translate("SignIn_PasswordEntry_ErrorState"),
                FontFamily = "MontserratMedium",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };
            Grid.SetRow(ErrorLabel, 2);
            passwordGrid.Children.Add(ErrorLabel);
            contentStack.Children.Add(passwordGrid);

            var confirmPasswordGrid = new Grid
            {
                Margin = new Thickness(0, 0, 0, -35),
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = new GridLength(30) }
                }
            };

            L3 = new Label
            {
                Text = Translate("SignUp_RecoveryRepeatPassword"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 10, 0, -15),
                FontFamily = "MontserratSemiBold",
                TextColor = (Color)GetResource("CharcoalGray"),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };
            SetAccessibility(L3, "SignUp_RecoveryRepeatPassword");
            Grid.SetRow(L3, 0);
            confirmPasswordGrid.Children.Add(L3);

            confirmPasswordEntry = new CustomEntry
            {
                IsPassword = true,
                BackgroundColor = Color.Transparent,
                HeightRequest = 50,
                Margin = new Thickness(0, 20, 0, 0),
                Placeholder = Translate("ResetPassword_RepeatedPasswordEntry_Placeholder"),
                BorderColor = (Color)GetResource("CharcoalGray80"),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Entry)),
                FontFamily = "MontserratMedium",
                TextColor = (Color)GetResource("CharcoalGray80")
            };
            SetAccessibility(confirmPasswordEntry, "ResetPassword_RepeatedPasswordEntry_Placeholder");
            confirmPasswordEntry.TextChanged += confirmPasswordEntry_TextChanged;
            confirmPasswordEntry.Focused += confirmPasswordEntry_Focused;
            confirmPasswordEntry.Unfocused += confirmPasswordEntry_Unfocused;
            confirmPasswordEntry.SetBinding(Entry.TextProperty, "PasswordConfirmEntry");
            confirmPasswordEntry.SetValue(CustomEntry.CornerRadiusProperty, 8);
            confirmPasswordEntry.SetValue(CustomEntry.BorderThicknessProperty, 1);
            Grid.SetRow(confirmPasswordEntry, 1);
            confirmPasswordGrid.Children.Add(confirmPasswordEntry);

            IconError2 = new Image
            {
                IsVisible = false,
                Source = "redExclamation",
                HeightRequest = 25,
                WidthRequest = 25,
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 22, 5, 0)
            };
            Grid.SetRow(IconError2, 1);
            confirmPasswordGrid.Children.Add(IconError2);

            ErrorLabel2 = new Label
            {
                IsVisible = false,
                TextColor = (Color)GetResource("Monza"),
                Text = Translate("SignUp_PasswordDontMatch"),
                FontFamily = "MontserratMedium",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };
            Grid.SetRow(ErrorLabel2, 2);
            confirmPasswordGrid.Children.Add(ErrorLabel2);
            contentStack.Children.Add(confirmPasswordGrid);

            var showPasswordsStack = new StackLayout
            {
                Margin = new Thickness(0, 10)
            };

            C1 = new InputKitCheckBox
            {
                Text = Translate("SignUp_ShowPasswords"),
                Type = InputKitCheckBox.CheckType.Check,
                BackgroundColor = Color.Transparent,
                BorderColor = (Color)GetResource("SecondaryColor"),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start
            };
            C1.SetValue(InputKitCheckBox.FontFamilyProperty, "MontserratSemiBold");
            C1.SetValue(InputKitCheckBox.IconColorProperty, Color.White);
            C1.SetValue(InputKitCheckBox.ColorProperty, Color.White);
            C1.SetValue(InputKitCheckBox.IsCheckedProperty, false);
            C1.CheckChanged += CheckBox_CheckChanged;
            SetAccessibility(C1, "SignUp_ShowPasswords");
            showPasswordsStack.Children.Add(C1);
            contentStack.Children.Add(showPasswordsStack);

            scrollView.Content = contentStack;
            rootGrid.Children.Add(scrollView);

            var bottomStack = new StackLayout
            {
                Spacing = 22
            };
            Grid.SetRow(bottomStack, 2);

            var buttonsGrid = new Grid
            {
                Padding = new Thickness(16, 8),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                Style = (Style)GetResource("ButtonsContainer")
            };

            SkipButton = new NavigationButton
            {
                Text = Translate(new TranslateExtension { Text = "Common_BackButton", LetterCase = LetterCase.Upper })
            };
            Grid.SetColumn(SkipButton, 0);
            SkipButton.SetValue(NavigationButton.BackgroundSettingProperty, ButtonBackgroundSetting.White);
            SetAccessibility(SkipButton, "Common_BackButton");
            SkipButton.SetBinding(NavigationButton.CommandProperty, "BackCommand");
            buttonsGrid.Children.Add(SkipButton);

            NextBtn = new NavigationButton
            {
                Text = Translate(new TranslateExtension { Text = "Common_NextButton", LetterCase = LetterCase.Upper })
            };
            Grid.SetColumn(NextBtn, 1);
            NextBtn.SetValue(NavigationButton.BackgroundSettingProperty, ButtonBackgroundSetting.Green);
            SetAccessibility(NextBtn, "Common_NextButton");
            NextBtn.SetBinding(NavigationButton.CommandProperty, "NextCommand");
            buttonsGrid.Children.Add(NextBtn);

            bottomStack.Children.Add(buttonsGrid);
            rootGrid.Children.Add(bottomStack);

            Content = rootGrid;
        }

        private static void SetAccessibility(BindableObject element, string key)
        {
            // The accessible name and the help text both receive the same translated string for
            // the key.
            AutomationProperties.SetIsInAccessibleTree(element, true);
            AutomationProperties.SetName(element, Translate(key));
            AutomationProperties.SetHelpText(element, Translate(key));
        }

        private static string Translate(string key)
        {
            return Translate(new TranslateExtension { Text = key });
        }

        private static string Translate(TranslateExtension extension)
        {
            // Calls ProvideValue with no service provider and casts the result to string.
            return (string)((IMarkupExtension)extension).ProvideValue(null);
        }

        private object GetResource(string key)
        {
            // Page resources are checked first, so page-level keys such as ButtonsContainer take
            // precedence over the application dictionary.
            if (Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
