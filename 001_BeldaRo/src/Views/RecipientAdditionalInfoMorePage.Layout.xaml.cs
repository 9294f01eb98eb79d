/*
 * Builds the recipient's additional-info step in code: a header showing progress step 4 with help
 * and close commands, a scrolling form with an ID-type picker and an ID-number entry, and a
 * back/next footer. All bindings point at a RecipientAdditionalInfoMoreViewModel created here. The
 * two form groups show according to FieldsToShow flags, and the footer shows only while
 * FromTransferProcess is true.
 */
using System;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BeldaRo.Animations;
using BeldaRo.Animations.Interface;
using BeldaRo.Controls;
using BeldaRo.Converters;
using BeldaRo.CustomForms;
using BeldaRo.Extensions;
using BeldaRo.Services;
using BeldaRo.ViewModels;

namespace BeldaRo.Views
{
    public partial class RecipientAdditionalInfoMorePage : ContentPage, Interface.IBackPage
    {
        /// <summary>
        /// Points at the page itself; it is assigned first in InitializeComponent.
        /// </summary>
        private RecipientAdditionalInfoMorePage RecipientsContent;
        private HeaderNavigationSignInUpPage header;
        private Label L0;
        private Label InformationRequiredLabel;
        private Label L4;
        private CustomBorderlessPicker StatePicker;
        private Label L6;
        private CustomEntry ZipEntry;
        private Image IconError3;
        private Label ErrorLabel3;
        private NavigationButton SkipButton;
        private NavigationButton NextBtn;

        private void InitializeComponent()
        {
            RecipientsContent = this;

            SetValue(global::Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            Shell.SetNavBarIsVisible(this, false);
            Shell.SetTabBarIsVisible(this, false);
            BindingContext = new RecipientAdditionalInfoMoreViewModel();

            Resources.Add("booleanNegateConverter", new BooleanNegateConverter());
            var buttonsContainer = new Style(typeof(Grid));
            buttonsContainer.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = GetResource("White80") });
            buttonsContainer.Setters.Add(new Setter { Property = Grid.ColumnSpacingProperty, Value = 16d });
            Resources.Add("ButtonsContainer", buttonsContainer);

            var mainGrid = new Grid();
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            header = new HeaderNavigationSignInUpPage
            {
                Title = Translate("Transfer_RecipientInfoStepTitle")
            };
            header.SetBinding(HeaderNavigationSignInUpPage.HelpCommandProperty, new Binding("HelpCommand"));
            header.SetBinding(HeaderNavigationSignInUpPage.CloseCommandProperty, new Binding("CloseCommand"));
            header.SetValue(HeaderNavigationSignInUpPage.ImageProperty, "ic_close.png");
            AutomationProperties.SetIsInAccessibleTree(header, false);
            header.SetValue(HeaderNavigationSignInUpPage.ShowsProgressProperty, true);
            header.SetValue(HeaderNavigationSignInUpPage.CurrentStepProperty, 4);
            Grid.SetRow(header, 0);
            mainGrid.Children.Add(header);

            var scrollView = new ScrollView
            {
                Margin = new Thickness(15, 0, 15, 0)
            };
            Grid.SetRow(scrollView, 1);

            var contentStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical
            };

            var stepTitle = Translate("Transfer_AdditionalInfoStepTitle");
            L0 = new Label
            {
                Text = stepTitle,
                Margin = new Thickness(0, 8, 0, 0),
                FontFamily = "MontserratBold",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = (Color)GetResource("CharcoalGray")
            };
            AutomationProperties.SetIsInAccessibleTree(L0, true);
            AutomationProperties.SetName(L0, stepTitle);
            AutomationProperties.SetHelpText(L0, stepTitle);
            contentStack.Children.Add(L0);

            var recipientLabel = new Label
            {
                Margin = new Thickness(0, 5, 0, 0),
                FontFamily = "MontserratMedium",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = (Color)GetResource("CharcoalGray80")
            };
            recipientLabel.SetBinding(Label.TextProperty, new Binding("RecipientName", BindingMode.TwoWay));
            AutomationProperties.SetIsInAccessibleTree(recipientLabel, true);
            recipientLabel.SetBinding(AutomationProperties.NameProperty, new Binding("RecipientName", BindingMode.TwoWay));
            recipientLabel.SetBinding(AutomationProperties.HelpTextProperty, new Binding("RecipientName", BindingMode.TwoWay));
            contentStack.Children.Add(recipientLabel);

            InformationRequiredLabel = new Label
            {
                Style = (Style)GetResource("RequiredInformationStyle"),
                Text = Translate("Required_Information")
            };
            contentStack.Children.Add(InformationRequiredLabel);

            var idTypeGrid = new Grid
            {
                Margin = new Thickness(0, 10)
            };
            idTypeGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            idTypeGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
            idTypeGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("FieldsToShow.ShowTypeId", BindingMode.TwoWay));

            var idTypeText = Translate("Submit_Documents_IDType");
            L4 = new Label
            {
                Text = idTypeText,
                FontFamily = "MontserratSemiBold",
                TextColor = (Color)GetResource("CharcoalGray"),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            AutomationProperties.SetIsInAccessibleTree(L4, true);
            AutomationProperties.SetName(L4, idTypeText);
            AutomationProperties.SetHelpText(L4, idTypeText);
            Grid.SetRow(L4, 0);
            idTypeGrid.Children.Add(L4);

            var idTypeFrame = new CustomFrame
            {
                HasShadow = false,
                BorderColor = (Color)GetResource("CharcoalGray80"),
                CornerRadius = 8,
                Padding = new Thickness(0)
            };
            idTypeFrame.SetValue(CustomFrame.BorderThicknessProperty, 1);
            Grid.SetRow(idTypeFrame, 1);

            var pickerStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            StatePicker = new CustomBorderlessPicker
            {
                Margin = new Thickness(10, 0, 0, 0),
                ItemDisplayBinding = new Binding("Description", BindingMode.TwoWay),
                Title = Translate("Submit_Documents_IDTypePicker"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Picker)),
                FontFamily = "MontserratMedium",
                TextColor = (Color)GetResource("CharcoalGray80")
            };
            StatePicker.SetBinding(Picker.ItemsSourceProperty, new Binding("IdTypesList", BindingMode.TwoWay));
            StatePicker.SetBinding(Picker.SelectedItemProperty, new Binding("SelectedIdType", BindingMode.TwoWay));
            AutomationProperties.SetIsInAccessibleTree(StatePicker, true);
            StatePicker.SetBinding(AutomationProperties.NameProperty, new Binding("Submit_Documents_IDTypePicker", BindingMode.TwoWay));
            StatePicker.SetBinding(AutomationProperties.HelpTextProperty, new Binding("Submit_Documents_IDTypePicker", BindingMode.TwoWay));
            pickerStack.Children.Add(StatePicker);

            var arrowImage = new Image
            {
                Source = "ic_arrow_up.png",
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(8)
            };
            var arrowTap = new TapGestureRecognizer();
            arrowTap.Tapped += TapGestureRecognizer_Tapped;
            arrowImage.GestureRecognizers.Add(arrowTap);
            pickerStack.Children.Add(arrowImage);

            idTypeFrame.Content = pickerStack;
            idTypeGrid.Children.Add(idTypeFrame);
            contentStack.Children.Add(idTypeGrid);

            var idNumberGrid = new Grid
            {
                Margin = new Thickness(0, 20, 0, 0)
            };
            idNumberGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            idNumberGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            idNumberGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
            idNumberGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("FieldsToShow.ShowTypeNumber", BindingMode.TwoWay));

            var idNumberText = Translate("Submit_Documents_IDNumber");
            L6 = new Label
            {
                Text = idNumberText,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 1, 0, -15),
                FontFamily = "MontserratSemiBold",
                TextColor = (Color)GetResource("CharcoalGray"),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };
            AutomationProperties.SetIsInAccessibleTree(L6, true);
            AutomationProperties.SetName(L6, idNumberText);
            AutomationProperties.SetHelpText(L6, idNumberText);
            Grid.SetRow(L6, 0);
            idNumberGrid.Children.Add(L6);

            var idNumberPlaceholder = Translate("Submit_Documents_IDNumber_PlaceHolderRec");
            ZipEntry = new CustomEntry
            {
                BackgroundColor = Color.Transparent,
                HeightRequest = 50,
                Margin = new Thickness(0, 15, 0, 0),
                Placeholder = idNumberPlaceholder,
                BorderColor = (Color)GetResource("CharcoalGray80"),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Entry)),
                FontFamily = "MontserratMedium",
                TextColor = (Color)GetResource("CharcoalGray80")
            };
            AutomationProperties.SetIsInAccessibleTree(ZipEntry, true);
            AutomationProperties.SetName(ZipEntry, idNumberPlaceholder);
            AutomationProperties.SetHelpText(ZipEntry, idNumberPlaceholder);
            ZipEntry.SetBinding(Entry.TextProperty, new Binding("IDNumber", BindingMode.TwoWay));
            ZipEntry.SetValue(CustomEntry.CornerRadiusProperty, 8);
            ZipEntry.SetValue(CustomEntry.BorderThicknessProperty, 1);
            ZipEntry.TextChanged += ZipEntry_TextChanged;
            Grid.SetRow(ZipEntry, 1);
            idNumberGrid.Children.Add(ZipEntry);

            IconError3 = new Image
            {
                IsVisible = false,
                Source = "redExclamation",
                HeightRequest = 25,
                WidthRequest = 25,
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 12, 5, 0)
            };
            Grid.SetRow(IconError3, 1);
            idNumberGrid.Children.Add(IconError3);

            ErrorLabel3 = new Label
            {
                IsVisible = false,
                TextColor = (Color)GetResource("Monza"),
                Text = "",
                FontFamily = "MontserratMedium",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };
            Grid.SetRow(ErrorLabel3, 2);
            idNumberGrid.Children.Add(ErrorLabel3);

            contentStack.Children.Add(idNumberGrid);
            scrollView.Content = contentStack;
            mainGrid.Children.Add(scrollView);

            var footerStack = new StackLayout
            {
                Spacing = 22
            };
            Grid.SetRow(footerStack, 2);
            footerStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("FromTransferProcess", BindingMode.TwoWay));

            var buttonsGrid = new Grid
            {
                Padding = new Thickness(16, 8),
                Style = (Style)GetResource("ButtonsContainer")
            };
            buttonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            buttonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var backText = Translate("Common_BackButton");
            SkipButton = new NavigationButton();
            Grid.SetColumn(SkipButton, 0);
            SkipButton.SetValue(NavigationButton.BackgroundSettingProperty, ButtonBackgroundSetting.White);
            AutomationProperties.SetIsInAccessibleTree(SkipButton, true);
            AutomationProperties.SetName(SkipButton, backText);
            AutomationProperties.SetHelpText(SkipButton, backText);
            SkipButton.SetBinding(NavigationButton.CommandProperty, new Binding("BackCommand"));
            SkipButton.Text = Translate("Common_BackButton", Enums.LetterCase.Upper);
            buttonsGrid.Children.Add(SkipButton);

            var nextText = Translate("Common_NextButton");
            NextBtn = new NavigationButton();
            Grid.SetColumn(NextBtn, 1);
            NextBtn.SetValue(NavigationButton.BackgroundSettingProperty, ButtonBackgroundSetting.Green);
            AutomationProperties.SetIsInAccessibleTree(NextBtn, true);
            AutomationProperties.SetName(NextBtn, nextText);
            AutomationProperties.SetHelpText(NextBtn, nextText);
            NextBtn.SetBinding(NavigationButton.CommandProperty, new Binding("NextCommand"));
            NextBtn.Text = Translate("Common_NextButton", Enums.LetterCase.Upper);
            buttonsGrid.Children.Add(NextBtn);

            footerStack.Children.Add(buttonsGrid);
            mainGrid.Children.Add(footerStack);

            Content = mainGrid;
        }

        /// <summary>
        /// With no letter case given, the extension's own default casing is kept; the buttons pass
        /// Upper for their visible text but use plain casing for their accessible names.
        /// </summary>
        private static string Translate(string key, Enums.LetterCase? letterCase = null)
        {
            var extension = new TranslateExtension { Text = key };
            if (letterCase.HasValue)
                extension.LetterCase = letterCase.Value;
            // A null service provider is passed because only the key and letter case are set here.
            return (string)((IMarkupExtension)extension).ProvideValue(null);
        }

        private object GetResource(string key)
        {
            // Page resources are checked first, so "ButtonsContainer" must be added before
            // anything looks it up. A key found in neither dictionary throws from the application
            // indexer.
            if (Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Because this method is async void, the caller continues at once, and the named grid
        /// slides right and is hidden later.
        /// </summary>
        private async void CancelAnimation(string nameAnimation)
        {
            IRecipientDetailsAnimation animation = new RecipientDetailsAnimation();
            var item = this.FindByName<global::Xamarin.Forms.Grid>(nameAnimation);
            await animation.SlideShow(item, Enums.SlideShowDirection.RIGHT);
            // The grid is hidden only after the slide finishes, so the animation stays visible.
            item.IsVisible = false;
        }
    }
}
