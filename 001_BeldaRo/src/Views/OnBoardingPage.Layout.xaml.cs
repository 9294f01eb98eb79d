/*
 * Builds the onboarding screen in code: a help button whose highlight fades in and out with
 * IsLastStep, a language selector, a bound carousel with its page indicator, and Skip and
 * Next/Close buttons bound to view-model commands.
 */
using System;
using BeldaRo.Controls;
using BeldaRo.Enums;
using BeldaRo.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Views
{
    public partial class OnBoardingPage : ContentPage
    {
        private Image Highlight;
        private Image helpIcon;
        private Label HelpLabel;
        private Label LanguageToChangeLabel;
        private Label LanguageGreenLabel;
        private CarouselView carrusel;
        private IndicatorView indicatorView;
        private NavigationButton SkipButton;
        private NavigationButton NextCloseBtn;

        public OnBoardingPage(int position)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Creates the named controls first, because the animations, triggers and bindings below
        /// refer to them.
        /// </summary>
        private void InitializeComponent()
        {
            var appResources = Application.Current.Resources;

            string Translate(string key) => (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);

            Highlight = new Image();
            helpIcon = new Image();
            HelpLabel = new Label();
            LanguageToChangeLabel = new Label();
            LanguageGreenLabel = new Label();
            carrusel = new CarouselView();
            indicatorView = new IndicatorView();
            SkipButton = new NavigationButton();
            NextCloseBtn = new NavigationButton();

            var resources = new ResourceDictionary();

            var hideAnimation = new Xamanimation.FadeToAnimation { Opacity = 0d, Target = Highlight, Duration = "800" };
            resources.Add("HideAnimation", hideAnimation);

            var showAnimation = new Xamanimation.FadeToAnimation { Opacity = 1d, Target = Highlight, Duration = "800" };
            resources.Add("ShowAnimation", showAnimation);

            var baseButton = new Style(typeof(Button));
            baseButton.Setters.Add(new Setter { Property = Button.PaddingProperty, Value = new Thickness(0d) });
            baseButton.Setters.Add(new Setter { Property = Button.FontFamilyProperty, Value = "MontserratBold" });
            baseButton.Setters.Add(new Setter { Property = Button.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Small, typeof(Button)) });
            baseButton.Setters.Add(new Setter { Property = Button.CornerRadiusProperty, Value = 8 });
            baseButton.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = appResources["RollingStone"] });
            baseButton.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = Device.RuntimePlatform == Device.iOS ? 36d : 46d });
            resources.Add("BaseButton", baseButton);

            var whiteButton = new Style(typeof(Button)) { BasedOn = baseButton };
            whiteButton.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = appResources["FunGreen"] });
            whiteButton.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.White });
            whiteButton.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 48d });
            resources.Add("WhiteButton", whiteButton);

            var nextButton = new Style(typeof(Button)) { BasedOn = baseButton };
            nextButton.Setters.Add(new Setter { Property = VisualElement.BackgroundProperty, Value = appResources["NextGradient"] });
            nextButton.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = Color.White });
            resources.Add("NextButton", nextButton);

            var backButton = new Style(typeof(Button)) { BasedOn = baseButton };
            backButton.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent });
            resources.Add("BackButton", backButton);

            var buttonsContainer = new Style(typeof(Grid));
            buttonsContainer.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = appResources["White80"] });
            buttonsContainer.Setters.Add(new Setter { Property = Grid.ColumnSpacingProperty, Value = 16d });
            resources.Add("ButtonsContainer", buttonsContainer);

            var bottomSafeArea = new Style(typeof(ContentView));
            bottomSafeArea.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = appResources["White80"] });
            resources.Add("BottomSafeArea", bottomSafeArea);

            var headerBackground = new LinearGradientBrush { StartPoint = new Point(0, 0), EndPoint = new Point(1, 1.5) };
            headerBackground.GradientStops.Add(new GradientStop { Offset = 0.4f, Color = (Color)appResources["Apple"] });
            headerBackground.GradientStops.Add(new GradientStop { Offset = 1f, Color = (Color)appResources["FunGreen"] });
            resources.Add("HeaderBackground", headerBackground);

            var headerBackgroundStyle = new Style(typeof(Xamarin.Forms.PancakeView.PancakeView));
            headerBackgroundStyle.Setters.Add(new Setter { Property = Xamarin.Forms.PancakeView.PancakeView.BackgroundGradientStartPointProperty, Value = new Point(0, 0) });
            headerBackgroundStyle.Setters.Add(new Setter { Property = Xamarin.Forms.PancakeView.PancakeView.BackgroundGradientEndPointProperty, Value = new Point(1, 1.5) });
            var headerGradientStops = new Xamarin.Forms.PancakeView.GradientStopCollection
            {
                new Xamarin.Forms.PancakeView.GradientStop { Offset = 0.4f, Color = (Color)appResources["Apple"] },
                new Xamarin.Forms.PancakeView.GradientStop { Offset = 1f, Color = (Color)appResources["FunGreen"] }
            };
            headerBackgroundStyle.Setters.Add(new Setter { Property = Xamarin.Forms.PancakeView.PancakeView.BackgroundGradientStopsProperty, Value = headerGradientStops });
            resources.Add("HeaderBackgroundStyle", headerBackgroundStyle);

            var baseHeaderLabel = new Style(typeof(Label));
            baseHeaderLabel.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.White });
            resources.Add("BaseHeaderLabel", baseHeaderLabel);

            var titleLabel = new Style(typeof(Label)) { BasedOn = baseHeaderLabel };
            titleLabel.Setters.Add(new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center });
            titleLabel.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center });
            titleLabel.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "AllerBold" });
            titleLabel.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 16d });
            resources.Add("TitleLabel", titleLabel);

            var helpLabelStyle = new Style(typeof(Label)) { BasedOn = baseHeaderLabel };
            helpLabelStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "AllerBold" });
            helpLabelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 10d });
            resources.Add("HelpLabel", helpLabelStyle);

            var helpGreenLabel = new Style(typeof(Label)) { BasedOn = helpLabelStyle };
            helpGreenLabel.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "AllerBold" });
            helpGreenLabel.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 10d });
            helpGreenLabel.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = appResources["FunGreen"] });
            resources.Add("HelpGreenLabel", helpGreenLabel);

            var languageGreenLabelStyle = new Style(typeof(Label));
            languageGreenLabelStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "AllerBold" });
            languageGreenLabelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Micro, typeof(Label)) });
            languageGreenLabelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = appResources["FunGreen"] });
            languageGreenLabelStyle.Setters.Add(new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center });
            languageGreenLabelStyle.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center });
            resources.Add("LaguageGreenLabel", languageGreenLabelStyle);

            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            Shell.SetTabBarIsVisible(this, false);
            Shell.SetNavBarIsVisible(this, false);
            Background = new SolidColorBrush(Color.White);
            Resources = resources;

            var rootGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                },
                RowSpacing = 0d
            };

            var helpGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = 72d
            };
            Grid.SetRowSpan(helpGrid, 2);

            Highlight.SetBinding(VisualElement.IsVisibleProperty, "IsLastStep");
            Highlight.Source = "ic_help_highlight";
            var showTrigger = new Trigger(typeof(Image)) { Property = VisualElement.IsVisibleProperty, Value = true };
            showTrigger.EnterActions.Add(new Xamanimation.BeginAnimation { Animation = showAnimation });
            Highlight.Triggers.Add(showTrigger);
            var hideTrigger = new Trigger(typeof(Image)) { Property = VisualElement.IsVisibleProperty, Value = false };
            hideTrigger.EnterActions.Add(new Xamanimation.BeginAnimation { Animation = hideAnimation });
            Highlight.Triggers.Add(hideTrigger);
            helpGrid.Children.Add(Highlight);

            var helpStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 2d,
                TranslationX = 7d,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            AutomationProperties.SetIsInAccessibleTree(helpStack, true);
            var helpTap = new TapGestureRecognizer();
            helpTap.SetBinding(TapGestureRecognizer.CommandProperty, "HelpCommand");
            helpStack.GestureRecognizers.Add(helpTap);

            AutomationProperties.SetIsInAccessibleTree(helpIcon, false);
            helpIcon.HeightRequest = 24d;
            helpIcon.HorizontalOptions = LayoutOptions.Center;
            helpIcon.InputTransparent = true;
            helpIcon.Source = "ic_onboarding_help";
            helpIcon.VerticalOptions = LayoutOptions.Start;
            helpIcon.WidthRequest = 24d;
            helpStack.Children.Add(helpIcon);

            HelpLabel.FontFamily = "MontserratSemiBold";
            AutomationProperties.SetIsInAccessibleTree(HelpLabel, true);
            AutomationProperties.SetName(HelpLabel, Translate("Transfer_HelpLabel"));
            AutomationProperties.SetHelpText(HelpLabel, Translate("Transfer_HelpLabel"));
            HelpLabel.InputTransparent = true;
            HelpLabel.Style = helpGreenLabel;
            HelpLabel.Text = Translate("Transfer_HelpLabel");
            helpStack.Children.Add(HelpLabel);

            helpGrid.Children.Add(helpStack);
            rootGrid.Children.Add(helpGrid);

            var languageGrid = new Grid
            {
                Padding = new Thickness(18, 5, 18, 8),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            var languageTap = new TapGestureRecognizer();
            languageTap.Tapped += TapGestureRecognizer_Tapped;
            languageGrid.GestureRecognizers.Add(languageTap);

            var languageFrame = new Frame
            {
                Padding = new Thickness(8d, 6d),
                BorderColor = (Color)appResources["FunGreen"],
                CornerRadius = 8f,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                InputTransparent = true,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(languageFrame, 0);

            LanguageToChangeLabel.FontFamily = "MontserratSemiBold";
            AutomationProperties.SetIsInAccessibleTree(LanguageToChangeLabel, true);
            AutomationProperties.SetName(LanguageToChangeLabel, Translate("LanguageToChange"));
            AutomationProperties.SetHelpText(LanguageToChangeLabel, Translate("LanguageToChange"));
            LanguageToChangeLabel.InputTransparent = true;
            LanguageToChangeLabel.Style = languageGreenLabelStyle;
            LanguageToChangeLabel.Text = Translate("LanguageToChange");
            languageFrame.Content = LanguageToChangeLabel;
            languageGrid.Children.Add(languageFrame);

            LanguageGreenLabel.Padding = new Thickness(6d, 4d);
            LanguageGreenLabel.FontFamily = "MontserratSemiBold";
            AutomationProperties.SetIsInAccessibleTree(LanguageGreenLabel, true);
            AutomationProperties.SetName(LanguageGreenLabel, Translate("LanguageToChange"));
            AutomationProperties.SetHelpText(LanguageGreenLabel, Translate("LanguageToChange"));
            LanguageGreenLabel.InputTransparent = true;
            LanguageGreenLabel.Style = languageGreenLabelStyle;
            LanguageGreenLabel.Text = Translate("LanguageToChange");
            languageGrid.Children.Add(LanguageGreenLabel);

            rootGrid.Children.Add(languageGrid);

            Grid.SetRow(carrusel, 1);
            carrusel.Margin = new Thickness(0d, 30d, 0d, 0d);
            carrusel.SetBinding(CarouselView.CurrentItemProperty, new Binding("CurrentCarouselItem", BindingMode.TwoWay));
            carrusel.HorizontalScrollBarVisibility = ScrollBarVisibility.Never;
            carrusel.IndicatorView = indicatorView;
            carrusel.CurrentItemChanged += CarouselView_CurrentItemChanged;
            carrusel.SetBinding(ItemsView.ItemsSourceProperty, new Binding("CarouselItems", BindingMode.TwoWay));
            carrusel.Loop = false;
            carrusel.VerticalScrollBarVisibility = ScrollBarVisibility.Never;
            carrusel.ItemTemplate = CreateSlideTemplate();
            rootGrid.Children.Add(carrusel);

            var bottomStack = new StackLayout { Spacing = 22d };
            Grid.SetRow(bottomStack, 2);

            indicatorView.IndicatorColor = (Color)appResources["SilverSand"];
            indicatorView.IndicatorSize = 8d;
            indicatorView.SelectedIndicatorColor = (Color)appResources["FunGreen"];
            bottomStack.Children.Add(indicatorView);

            var buttonsGrid = new Grid
            {
                Padding = new Thickness(16d, 8d),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                Style = buttonsContainer
            };

            Grid.SetColumn(SkipButton, 0);
            SkipButton.SetValue(NavigationButton.BackgroundSettingProperty, ButtonBackgroundSetting.White);
            AutomationProperties.SetIsInAccessibleTree(SkipButton, true);
            AutomationProperties.SetName(SkipButton, Translate("Onboarding_SkipButton"));
            AutomationProperties.SetHelpText(SkipButton, Translate("Onboarding_SkipButton"));
            SkipButton.SetBinding(NavigationButton.CommandProperty, "SkipCommand");
            SkipButton.Text = (string)((IMarkupExtension)new TranslateExtension { LetterCase = LetterCase.Upper, Text = "Onboarding_SkipButton" }).ProvideValue(null);
            buttonsGrid.Children.Add(SkipButton);

            AutomationProperties.SetIsInAccessibleTree(NextCloseBtn, true);
            NextCloseBtn.SetBinding(AutomationProperties.NameProperty, "TxtNextCloseBtn");
            NextCloseBtn.SetBinding(AutomationProperties.HelpTextProperty, "TxtNextCloseBtn");
            Grid.SetColumn(NextCloseBtn, 1);
            NextCloseBtn.SetValue(NavigationButton.BackgroundSettingProperty, ButtonBackgroundSetting.Green);
            NextCloseBtn.SetBinding(NavigationButton.CommandProperty, "NextCommand");
            NextCloseBtn.SetBinding(NavigationButton.TextProperty, "TxtNextCloseBtn");
            buttonsGrid.Children.Add(NextCloseBtn);

            bottomStack.Children.Add(buttonsGrid);
            rootGrid.Children.Add(bottomStack);

            Content = rootGrid;
        }
    }
}
