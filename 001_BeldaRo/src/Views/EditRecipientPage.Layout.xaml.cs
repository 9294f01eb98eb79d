/*
 * Builds the recipient-editing screen entirely in code. The 250-unit top row holds the bound
 * recipient image under a 40% black overlay, with the header bar on top. A scrolling middle row
 * holds the nickname entry, the name, address and phone rows, and a delete frame, and a bottom row
 * holds the save button. Every binding path resolves against the EditRecipientViewModel assigned
 * as BindingContext. CreateDetailGrid, CreateCaptionLabel and CreateValueLabel build each
 * caption/value row, CreateEditImage adds its edit icon in the right column, and Translate and
 * GetColor supply localized text and application colours.
 */
using BeldaRo.Controls;
using BeldaRo.CustomForms;
using BeldaRo.Enums;
using BeldaRo.Extensions;
using BeldaRo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Views
{
    public partial class EditRecipientPage : ContentPage, Interface.IBackPage
    {
        /// <summary>
        /// Assigned the page itself at the start of InitializeComponent.
        /// </summary>
        private EditRecipientPage DetailRecipientContent;
        private HeaderNavigationSignInUpPage Header;
        /// <summary>
        /// L1 captions the nickname entry, L2 to L4 caption the name, address and phone rows, and
        /// L5 holds the delete text.
        /// </summary>
        private Label L1, L2, L3, L4, L5, ErrorLabel;
        private CustomEntry nicknameEntry;
        /// <summary>
        /// IconError and ErrorLabel are created hidden, and ErrorLabel starts with empty text.
        /// </summary>
        private Image IconError;
        private NavigationButton NextBtn;

        /// <summary>
        /// The ButtonsContainer style is added to the page resources early and read back by key
        /// when the save grid is built, so it must be added first or that lookup throws.
        /// </summary>
        private void InitializeComponent()
        {
            DetailRecipientContent = this;

            Shell.SetNavBarIsVisible(this, false);
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            Shell.SetTabBarIsVisible(this, false);
            BindingContext = new EditRecipientViewModel();

            var buttonsContainer = new Style(typeof(Grid));
            buttonsContainer.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = GetColor("White80") });
            buttonsContainer.Setters.Add(new Setter { Property = Grid.ColumnSpacingProperty, Value = 16d });
            Resources.Add("ButtonsContainer", buttonsContainer);

            var rootGrid = new Grid
            {
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = new GridLength(250) },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            var recipientImage = new Image
            {
                Margin = new Thickness(0),
                Aspect = Aspect.AspectFill,
                Opacity = 1.1,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill
            };
            recipientImage.SetBinding(Image.SourceProperty, "ImageUrl", BindingMode.TwoWay);
            Grid.SetRow(recipientImage, 0);
            rootGrid.Children.Add(recipientImage);

            rootGrid.Children.Add(new BoxView { BackgroundColor = Color.Black, Opacity = 0.4 });

            Header = new HeaderNavigationSignInUpPage();
            Grid.SetRow(Header, 0);
            Header.Title = Translate("Accessibility_TransferSummary_EditRecipientButton");
            Header.VerticalOptions = LayoutOptions.Start;
            Header.SetBinding(HeaderNavigationSignInUpPage.HelpCommandProperty, "HelpCommand");
            Header.SetValue(HeaderNavigationSignInUpPage.IsBackgroundVisibleProperty, false);
            Header.SetBinding(HeaderNavigationSignInUpPage.CloseCommandProperty, "BackCommand");
            Header.SetValue(HeaderNavigationSignInUpPage.ImageProperty, "ic_arrow_left.png");
            AutomationProperties.SetIsInAccessibleTree(Header, false);
            Header.SetValue(HeaderNavigationSignInUpPage.ShowsProgressProperty, false);
            rootGrid.Children.Add(Header);

            var scrollView = new ScrollView();
            Grid.SetRow(scrollView, 1);

            var contentStack = new StackLayout
            {
                Margin = new Thickness(15, 0, 15, 0),
                Padding = new Thickness(0),
                Spacing = 0
            };

            // Nickname
            var nicknameGrid = new Grid
            {
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = new GridLength(30) }
                }
            };

            L1 = new Label { Text = Translate("NickName") };
            AutomationProperties.SetIsInAccessibleTree(L1, true);
            AutomationProperties.SetName(L1, Translate("NickName"));
            AutomationProperties.SetHelpText(L1, Translate("NickName"));
            Grid.SetRow(L1, 0);
            L1.HorizontalOptions = LayoutOptions.FillAndExpand;
            L1.Margin = new Thickness(0, 10, 0, -15);
            L1.FontFamily = "MontserratSemiBold";
            L1.TextColor = GetColor("CharcoalGray");
            L1.FontSize = Device.GetNamedSize(NamedSize.Small, L1);
            nicknameGrid.Children.Add(L1);

            nicknameEntry = new CustomEntry();
            Grid.SetRow(nicknameEntry, 1);
            nicknameEntry.BackgroundColor = Color.Transparent;
            nicknameEntry.HeightRequest = 50;
            nicknameEntry.Margin = new Thickness(0, 20, 0, 0);
            nicknameEntry.Placeholder = Translate("RecipientNickname_PlaceHolder");
            nicknameEntry.SetBinding(Entry.TextProperty, "NickName", BindingMode.TwoWay);
            nicknameEntry.SetValue(CustomEntry.CornerRadiusProperty, 8);
            nicknameEntry.BorderColor = GetColor("CharcoalGray80");
            nicknameEntry.SetValue(CustomEntry.BorderThicknessProperty, 1);
            nicknameEntry.FontSize = Device.GetNamedSize(NamedSize.Medium, nicknameEntry);
            nicknameEntry.FontFamily = "MontserratMedium";
            nicknameEntry.TextColor = GetColor("CharcoalGray80");
            nicknameGrid.Children.Add(nicknameEntry);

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
            nicknameGrid.Children.Add(IconError);

            ErrorLabel = new Label { IsVisible = false };
            Grid.SetRow(ErrorLabel, 2);
            ErrorLabel.TextColor = GetColor("Monza");
            ErrorLabel.Text = "";
            ErrorLabel.FontFamily = "MontserratMedium";
            ErrorLabel.FontSize = Device.GetNamedSize(NamedSize.Small, ErrorLabel);
            nicknameGrid.Children.Add(ErrorLabel);

            contentStack.Children.Add(nicknameGrid);

            // Full name
            var nameGrid = CreateDetailGrid(new Thickness(0));

            L2 = CreateCaptionLabel("FullName");
            nameGrid.Children.Add(L2);

            var nameValue = CreateValueLabel("FullName", false);
            nameGrid.Children.Add(nameValue);

            nameGrid.Children.Add(CreateEditImage("BindingContext.EditRecipientNameCommand"));

            contentStack.Children.Add(nameGrid);

            // Address
            var addressGrid = CreateDetailGrid(new Thickness(0, 20, 0, 0));

            L3 = CreateCaptionLabel("Address");
            addressGrid.Children.Add(L3);

            var addressValue = CreateValueLabel("CurrentRecipient.Address", true);
            addressGrid.Children.Add(addressValue);

            addressGrid.Children.Add(CreateEditImage("BindingContext.EditRecipientPhoneCommand"));

            contentStack.Children.Add(addressGrid);

            // Phone
            var phoneGrid = CreateDetailGrid(new Thickness(0, 20, 0, 0));

            L4 = CreateCaptionLabel("Phone");
            phoneGrid.Children.Add(L4);

            var phoneValue = CreateValueLabel("CurrentRecipient.Phone", true);
            phoneGrid.Children.Add(phoneValue);

            phoneGrid.Children.Add(CreateEditImage("BindingContext.EditRecipientPhoneCommand"));

            contentStack.Children.Add(phoneGrid);

            // Delete
            var deleteFrame = new Frame
            {
                HasShadow = false,
                BorderColor = GetColor("Monza"),
                Margin = new Thickness(0, 20, 0, 0),
                Padding = new Thickness(0),
                HeightRequest = 40,
                CornerRadius = 8
            };
            var deleteTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, "DeleteCommand");
            deleteFrame.GestureRecognizers.Add(deleteTap);

            var deleteStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            deleteStack.Children.Add(new Image
            {
                Source = "ic_delete.png",
                HeightRequest = 25,
                WidthRequest = 25,
                Aspect = Aspect.AspectFill
            });

            L5 = new Label
            {
                Margin = new Thickness(10, 0, 0, 0),
                TextColor = GetColor("Monza"),
                Text = Translate("EditRecipient_Delete"),
                TextTransform = TextTransform.Uppercase
            };
            AutomationProperties.SetIsInAccessibleTree(L5, true);
            AutomationProperties.SetName(L5, Translate("EditRecipient_Delete"));
            AutomationProperties.SetHelpText(L5, Translate("EditRecipient_Delete"));
            L5.VerticalOptions = LayoutOptions.Center;
            L5.FontFamily = "MontserratBold";
            L5.FontSize = Device.GetNamedSize(NamedSize.Small, L5);
            deleteStack.Children.Add(L5);

            deleteFrame.Content = deleteStack;
            contentStack.Children.Add(deleteFrame);

            scrollView.Content = contentStack;
            rootGrid.Children.Add(scrollView);

            // Save button
            var bottomStack = new StackLayout { Spacing = 22 };
            Grid.SetRow(bottomStack, 2);

            var buttonsGrid = new Grid
            {
                Padding = new Thickness(16, 8),
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            buttonsGrid.Style = (Style)Resources["ButtonsContainer"];

            NextBtn = new NavigationButton();
            AutomationProperties.SetIsInAccessibleTree(NextBtn, true);
            AutomationProperties.SetName(NextBtn, Translate("Save_Changes"));
            AutomationProperties.SetHelpText(NextBtn, Translate("Save_Changes"));
            NextBtn.SetValue(NavigationButton.BackgroundSettingProperty, ButtonBackgroundSetting.Green);
            NextBtn.SetBinding(NavigationButton.CommandProperty, "NextCommand");
            NextBtn.Text = (string)((IMarkupExtension)new TranslateExtension { LetterCase = LetterCase.Upper, Text = "Save_Changes" }).ProvideValue(null);
            buttonsGrid.Children.Add(NextBtn);

            bottomStack.Children.Add(buttonsGrid);
            rootGrid.Children.Add(bottomStack);

            Content = rootGrid;
        }

        private static string Translate(string key)
        {
            // ProvideValue is given a null service provider, so TranslateExtension must produce
            // its text without one.
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        private static Color GetColor(string key)
        {
            // An indexer lookup throws if the key is absent from the application resources, and
            // the cast throws if the entry is not a Color.
            return (Color)Application.Current.Resources[key];
        }

        private static Grid CreateDetailGrid(Thickness margin)
        {
            // An 8:2 star split gives the text 80% of the width and the edit icon 20%.
            return new Grid
            {
                Margin = margin,
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = new GridLength(8, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) }
                }
            };
        }

        private static Label CreateCaptionLabel(string key)
        {
            // Row 0 with End alignment places the caption directly above the value label in row 1
            // of the same detail grid.
            var label = new Label { Text = Translate(key), VerticalOptions = LayoutOptions.End };
            Grid.SetRow(label, 0);
            AutomationProperties.SetIsInAccessibleTree(label, true);
            AutomationProperties.SetName(label, Translate(key));
            AutomationProperties.SetHelpText(label, Translate(key));
            label.FontSize = Device.GetNamedSize(NamedSize.Small, label);
            label.FontFamily = "MontserratMedium";
            label.TextColor = GetColor("CharcoalGray80");
            return label;
        }

        /// <summary>
        /// Fills row 1, column 0 of a detail grid, and path is relative to the view model, as in
        /// "CurrentRecipient.Phone".
        /// </summary>
        private static Label CreateValueLabel(string path, bool bindAutomation)
        {
            var label = new Label();
            Grid.SetRow(label, 1);
            label.SetBinding(Label.TextProperty, path, BindingMode.TwoWay);
            AutomationProperties.SetIsInAccessibleTree(label, true);
            // When this is false, the label's accessible name and help text are not bound to the
            // value.
            if (bindAutomation)
            {
                label.SetBinding(AutomationProperties.NameProperty, path);
                label.SetBinding(AutomationProperties.HelpTextProperty, path);
            }
            label.TextColor = GetColor("CharcoalGray");
            label.FontFamily = "MontserratMedium";
            label.FontSize = Device.GetNamedSize(NamedSize.Medium, label);
            label.VerticalOptions = LayoutOptions.Start;
            return label;
        }

        /// <summary>
        /// Unlike the other helpers this is an instance method, because the command binding uses
        /// this page as its source.
        /// </summary>
        private Image CreateEditImage(string commandPath)
        {
            // The 25 by 25 icon is centred within the 20% column of the detail grid.
            var image = new Image
            {
                HeightRequest = 25,
                WidthRequest = 25,
                Source = "ic_edit.png",
                Aspect = Aspect.AspectFit,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            Grid.SetRow(image, 0);
            // Spanning both rows centres the icon vertically against the caption and the value
            // together.
            Grid.SetRowSpan(image, 2);
            Grid.SetColumn(image, 1);

            var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            // The binding source is the page itself, so a path like
            // "BindingContext.EditRecipientNameCommand" is resolved through the page's view model,
            // whatever context the gesture recognizer has.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(commandPath, source: this));
            // The command parameter uses the inherited binding context, so each edit action
            // receives the view model's CurrentRecipient.
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "CurrentRecipient");
            image.GestureRecognizers.Add(tap);
            return image;
        }
    }
}
