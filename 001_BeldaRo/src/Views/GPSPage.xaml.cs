/*
 * Builds the GPS screen in code: a gradient header, icon and text rows, a continue button and a
 * skip link, all bound to a new GPSViewModel. Text comes from Translate and colors from
 * application resources, so those keys must exist before construction.
 */
using BeldaRo.Controls;
using BeldaRo.Converters;
using BeldaRo.Extensions;
using BeldaRo.ViewModels;
using System;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GPSPage : ContentPage
    {
        private Xamarin.Forms.PancakeView.GradientStop backgroundGradientColor1, backgroundGradientColor2;
        private HeaderNavigationPage Header;
        private Label L0, L1, L2, L3, SkipLabel;
        private Span S1, S2, S3;
        private NavigationButton ContinuarBtn;

        /// <summary>
        /// The skip link shows only while IsGpsEnabled is false, through the negating converter.
        /// </summary>
        private void InitializeComponent()
        {
            var viewModel = new GPSViewModel();

            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            Shell.SetNavBarIsVisible(this, false);
            Shell.SetTabBarIsVisible(this, false);
            BindingContext = viewModel;

            var buttonsContainer = new Style(typeof(Grid));
            buttonsContainer.Setters.Add(new Setter { Property = BackgroundColorProperty, Value = Color.Transparent });
            buttonsContainer.Setters.Add(new Setter { Property = Grid.ColumnSpacingProperty, Value = 16d });
            Resources.Add("ButtonsContainer", buttonsContainer);
            var booleanNegateConverter = new BooleanNegateConverter();
            Resources.Add("booleanNegateConverter", booleanNegateConverter);

            var rootGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                }
            };

            backgroundGradientColor1 = new Xamarin.Forms.PancakeView.GradientStop { Offset = 0.1f, Color = GetResourceColor("Apple") };
            backgroundGradientColor2 = new Xamarin.Forms.PancakeView.GradientStop { Offset = 1f, Color = GetResourceColor("FunGreen") };
            var gradientStops = new Xamarin.Forms.PancakeView.GradientStopCollection();
            gradientStops.Add(backgroundGradientColor1);
            gradientStops.Add(backgroundGradientColor2);

            var background = new Xamarin.Forms.PancakeView.PancakeView
            {
                Margin = new Thickness(-10, 0, -10, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(background, 0);
            background.SetValue(Xamarin.Forms.PancakeView.PancakeView.BackgroundGradientEndPointProperty, new Point(1, 0));
            background.SetValue(Xamarin.Forms.PancakeView.PancakeView.BackgroundGradientStartPointProperty, new Point(0, 0));
            background.SetValue(Xamarin.Forms.PancakeView.PancakeView.CornerRadiusProperty, new CornerRadius(8));
            background.SetValue(Xamarin.Forms.PancakeView.PancakeView.BackgroundGradientStopsProperty, gradientStops);
            rootGrid.Children.Add(background);

            Header = new HeaderNavigationPage { HorizontalOptions = LayoutOptions.FillAndExpand };
            Grid.SetRow(Header, 0);
            AutomationProperties.SetIsInAccessibleTree(Header, false);
            Header.SetBinding(HeaderNavigationPage.CloseCommandProperty, "NotificationsCommand");
            Header.SetBinding(HeaderNavigationPage.HelpCommandProperty, "HelpCommand");
            Header.SetValue(HeaderNavigationPage.ShowImageProperty, true);
            Header.SetValue(HeaderNavigationPage.ShowTitleProperty, false);
            Header.SetValue(HeaderNavigationPage.ShowsProgressProperty, false);
            Header.SetValue(HeaderNavigationPage.UseSafeAreaProperty, false);
            rootGrid.Children.Add(Header);

            var scrollView = new ScrollView
            {
                Padding = new Thickness(20, 0, 20, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(scrollView, 1);
            Grid.SetRowSpan(scrollView, 2);

            var contentGrid = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(10, 20, 10, 40),
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star }
                }
            };

            var infoGrid = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                RowSpacing = 35,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(40) },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            Grid.SetRow(infoGrid, 0);

            L0 = new Label
            {
                FontFamily = "MontserratSemiBold",
                FontSize = Device.GetNamedSize(NamedSize.Title, typeof(Label)),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                LineBreakMode = LineBreakMode.WordWrap,
                Text = Translate("GPS_Title"),
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRow(L0, 0);
            Grid.SetColumnSpan(L0, 2);
            AutomationProperties.SetHelpText(L0, Translate("GPS_Title"));
            AutomationProperties.SetIsInAccessibleTree(L0, true);
            AutomationProperties.SetName(L0, Translate("GPS_Title"));
            infoGrid.Children.Add(L0);

            infoGrid.Children.Add(CreateIcon(1));

            L1 = new Label
            {
                FontFamily = "MontserratRegular",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                LineBreakMode = LineBreakMode.WordWrap,
                Text = Translate("GPS_Label_1"),
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetRow(L1, 1);
            Grid.SetColumn(L1, 1);
            AutomationProperties.SetHelpText(L1, Translate("GPS_Label_1"));
            AutomationProperties.SetIsInAccessibleTree(L1, true);
            AutomationProperties.SetName(L1, Translate("GPS_Label_1"));
            L1.SetBinding(Label.TextColorProperty, "TextColorInformation");
            infoGrid.Children.Add(L1);

            infoGrid.Children.Add(CreateIcon(2));

            var legalLabel = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetRow(legalLabel, 2);
            Grid.SetColumn(legalLabel, 1);

            var formattedText = new FormattedString();

            S1 = new Span
            {
                FontFamily = "MontserratRegular",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                Text = Translate("GPS_Label_2_P1")
            };
            AutomationProperties.SetHelpText(S1, Translate("GPS_Label_2_P1"));
            AutomationProperties.SetIsInAccessibleTree(S1, true);
            AutomationProperties.SetName(S1, Translate("GPS_Label_2_P1"));
            S1.SetBinding(Span.TextColorProperty, "TextColorInformation");
            formattedText.Spans.Add(S1);

            formattedText.Spans.Add(new Span { Text = " " });

            S2 = new Span
            {
                FontFamily = "MontserratSemiBold",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                Text = Translate("GPS_Label_2_P2"),
                TextColor = GetResourceColor("CharcoalGray"),
                TextDecorations = TextDecorations.Underline
            };
            AutomationProperties.SetHelpText(S2, Translate("GPS_Label_2_P2"));
            AutomationProperties.SetIsInAccessibleTree(S2, true);
            AutomationProperties.SetName(S2, Translate("GPS_Label_2_P2"));
            var legalNoticeTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            legalNoticeTap.SetBinding(TapGestureRecognizer.CommandProperty, "LegalNoticeCommand");
            S2.GestureRecognizers.Add(legalNoticeTap);
            formattedText.Spans.Add(S2);

            formattedText.Spans.Add(new Span { Text = " " });

            S3 = new Span
            {
                FontFamily = "MontserratRegular",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                Text = Translate("GPS_Label_2_P3")
            };
            AutomationProperties.SetHelpText(S3, Translate("GPS_Label_2_P3"));
            AutomationProperties.SetIsInAccessibleTree(S3, true);
            AutomationProperties.SetName(S3, Translate("GPS_Label_2_P3"));
            S3.SetBinding(Span.TextColorProperty, "TextColorInformation");
            formattedText.Spans.Add(S3);

            legalLabel.FormattedText = formattedText;
            infoGrid.Children.Add(legalLabel);

            infoGrid.Children.Add(CreateIcon(3));

            L2 = new Label
            {
                FontFamily = "MontserratRegular",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                LineBreakMode = LineBreakMode.WordWrap,
                Text = Translate("GPS_Label_3"),
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetRow(L2, 3);
            Grid.SetColumn(L2, 1);
            AutomationProperties.SetHelpText(L2, Translate("GPS_Label_3"));
            AutomationProperties.SetIsInAccessibleTree(L2, true);
            AutomationProperties.SetName(L2, Translate("GPS_Label_3"));
            L2.SetBinding(Label.TextColorProperty, "TextColorInformation");
            infoGrid.Children.Add(L2);

            L3 = new Label
            {
                FontFamily = "MontserratRegular",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                Text = Translate("GPS_Label_4"),
                TextColor = GetResourceColor("CharcoalGray"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRow(L3, 4);
            Grid.SetColumnSpan(L3, 2);
            AutomationProperties.SetHelpText(L3, Translate("GPS_Label_4"));
            AutomationProperties.SetIsInAccessibleTree(L3, true);
            AutomationProperties.SetName(L3, Translate("GPS_Label_4"));
            infoGrid.Children.Add(L3);

            contentGrid.Children.Add(infoGrid);

            var buttonContainer = new ContentView
            {
                Padding = new Thickness(0),
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(buttonContainer, 1);

            ContinuarBtn = new NavigationButton();
            AutomationProperties.SetHelpText(ContinuarBtn, Translate("UnhandledError_Stay_Label"));
            AutomationProperties.SetIsInAccessibleTree(ContinuarBtn, true);
            AutomationProperties.SetName(ContinuarBtn, Translate("UnhandledError_Stay_Label"));
            ContinuarBtn.SetBinding(NavigationButton.BackgroundSettingProperty, "ButtonBackgroundSetting");
            ContinuarBtn.SetBinding(NavigationButton.CommandProperty, "NextCommand");
            ContinuarBtn.SetBinding(NavigationButton.TextProperty, "ButtonText");
            buttonContainer.Content = ContinuarBtn;
            contentGrid.Children.Add(buttonContainer);

            SkipLabel = new Label
            {
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = Translate("Onboarding_SkipButton"),
                Margin = new Thickness(0, 20, 0, 0)
            };
            Grid.SetRow(SkipLabel, 2);
            SkipLabel.SetBinding(IsVisibleProperty, new Binding("IsGpsEnabled", converter: booleanNegateConverter));
            var skipTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            skipTap.SetBinding(TapGestureRecognizer.CommandProperty, "SkipCommand");
            SkipLabel.GestureRecognizers.Add(skipTap);
            contentGrid.Children.Add(SkipLabel);

            scrollView.Content = contentGrid;
            rootGrid.Children.Add(scrollView);

            Content = rootGrid;
        }

        private static Image CreateIcon(int row)
        {
            var icon = new Image
            {
                HeightRequest = 40,
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = 40
            };
            Grid.SetRow(icon, row);
            Grid.SetColumn(icon, 0);
            // All icons bind the same Icon and IconColor, so every row shows one image.
            icon.SetBinding(IconTintColorEffect.TintColorProperty, "IconColor");
            icon.SetBinding(Image.SourceProperty, "Icon");
            return icon;
        }

        private static string Translate(string key)
        {
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        private static Color GetResourceColor(string key)
        {
            // The cast throws if the key is absent or not a Color.
            return (Color)Application.Current.Resources[key];
        }
    }
}
