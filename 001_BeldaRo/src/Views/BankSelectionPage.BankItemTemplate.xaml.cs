/*
 * Builds, in code, the controls for one entry in the bank selection list, and fades that list into
 * view. LoadBankItemTemplate puts together a card with three columns: a logo, a middle stack of
 * bound labels, and an arrow. CreateBankLabel makes every label in the card. The controls bind to
 * item properties such as LogoUrl, BankName, FxRateLabel and IsBetterRate, so they need a binding
 * context from the list item. Colors and the negating converter come from FindPageResource, which
 * checks page resources before application resources.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BeldaRo.CustomForms;
using XF.Material.Forms.UI;
using Xamarin.CommunityToolkit.Behaviors;
using BeldaRo.ViewModels;
using BeldaRo.Views.Interface;

namespace BeldaRo.Views
{
	public partial class BankSelectionPage : ContentPage, IBackPage
	{
        /// <summary>
        /// Fades the bank list in from the opacity 0 that BankSelectionPage.xaml gives it.
        /// </summary>
        public async void FadeInBankList()
        {
            // Animates opacity to 1 over 503 milliseconds. Because the method returns void,
            // callers continue without waiting for the fade to end.
            await BankList.FadeTo(1, 503);
        }

        /// <summary>
        /// Each call returns a new root with its own controls, so no control is shared between list
        /// items.
        /// </summary>
        private object LoadBankItemTemplate()
        {
            var logo = new Image
            {
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 100
            };
            logo.SetBinding(Image.SourceProperty, new Binding("LogoUrl", BindingMode.OneWay));
            Grid.SetColumn(logo, 0);

            var betterRateIcon = new Image
            {
                Source = ImageSource.FromFile("ic_better.png"),
                WidthRequest = 20
            };
            Grid.SetColumn(betterRateIcon, 0);

            // Sits in column 1 of the small grid, to the right of the 20-unit column that holds
            // the better-rate icon.
            var groupLabel = CreateBankLabel("FxGroupName", "MontserratBold", NamedSize.Small, "FxGroupName", "FunGreen", true);
            Grid.SetColumn(groupLabel, 1);

            var betterRateGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(20) },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            // The whole row, icon and group name together, is shown only while the item's
            // IsBetterRate is true.
            betterRateGrid.SetBinding(IsVisibleProperty, "IsBetterRate");
            betterRateGrid.Children.Add(betterRateIcon);
            betterRateGrid.Children.Add(groupLabel);

            var bankNameLabel = CreateBankLabel("payerName", "MontserratMedium", NamedSize.Medium, "BankName", "CharcoalGray", false);

            var rateLabel = CreateBankLabel("FxRateLabel", "MontserratMedium", NamedSize.Small, "FxRateLabel", "CharcoalGray80", true);
            // rateLabel and betterRateLabel show the same FxRateLabel text, and the converter
            // makes the two visibilities opposite. With IsBetterRate false the plain gray label
            // shows; with true the bold green one shows instead.
            rateLabel.SetBinding(IsVisibleProperty, new Binding("IsBetterRate", converter: (IValueConverter)FindPageResource("booleanNegateConverter")));

            var betterRateLabel = CreateBankLabel("FxRateLabel", "MontserratBold", NamedSize.Small, "FxRateLabel", "FunGreen", true);
            betterRateLabel.SetBinding(IsVisibleProperty, "IsBetterRate");

            var details = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 3
            };
            Grid.SetColumn(details, 1);
            details.Children.Add(betterRateGrid);
            details.Children.Add(bankNameLabel);
            details.Children.Add(rateLabel);
            details.Children.Add(betterRateLabel);

            var arrow = new Image
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 40,
                Scale = 0.5,
                Source = ImageSource.FromFile("ic_arrow_next.png"),
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(arrow, 2);

            // The 100-unit first column matches the logo's WidthRequest, and the 40-unit third
            // column matches the arrow's HeightRequest. Scale 0.5 draws the arrow at half that
            // size.
            var cardGrid = new Grid
            {
                Padding = new Thickness(0, 0),
                RowSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(100) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(40) }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            cardGrid.Children.Add(logo);
            cardGrid.Children.Add(details);
            cardGrid.Children.Add(arrow);

            var card = new MaterialCard
            {
                Margin = new Thickness(10, 8, 10, 10),
                Padding = new Thickness(0),
                BorderColor = Color.FromHex("#F0F5F5"),
                CornerRadius = 10,
                Elevation = 8,
                IsClippedToBounds = true,
                Content = cardGrid
            };

            var root = new StackLayout
            {
                Orientation = StackOrientation.Vertical
            };
            root.Children.Add(card);
            return root;
        }

        /// <summary>
        /// Binds accessibilityPath to both the help text and the name, and textPath to Text.
        /// colorKey is looked up once, when the label is created. If the key is missing,
        /// FindPageResource returns null, and casting null to Color throws.
        /// </summary>
        private Label CreateBankLabel(string accessibilityPath, string fontFamily, NamedSize fontSize, string textPath, string colorKey, bool upperCase)
        {
            var label = new Label
            {
                FontFamily = fontFamily,
                FontSize = Device.GetNamedSize(fontSize, typeof(Label)),
                TextColor = (Color)FindPageResource(colorKey),
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            if (upperCase)
            {
                label.TextTransform = TextTransform.Uppercase;
            }
            label.SetBinding(AutomationProperties.HelpTextProperty, accessibilityPath);
            // Marks the label explicitly as part of the accessibility tree, so the bound name and
            // help text are exposed to screen readers.
            label.SetValue(AutomationProperties.IsInAccessibleTreeProperty, (bool?)true);
            label.SetBinding(AutomationProperties.NameProperty, accessibilityPath);
            label.SetBinding(Label.TextProperty, textPath);
            return label;
        }

        /// <summary>
        /// Page resources win over application resources when both hold the key. The method returns
        /// null when neither has it, or when no application is running.
        /// </summary>
        private object FindPageResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }
            return null;
        }
    }

}
