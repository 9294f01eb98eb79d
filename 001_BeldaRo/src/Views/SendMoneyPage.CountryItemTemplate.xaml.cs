/*
 * Builds the item template for the country list on the send-money page. Each item is a vertical
 * stack holding a two-column grid and a thin separator line. The grid shows a flag image and the
 * country description. Tapping anywhere on the grid calls countrySelected_Tapped and passes it the
 * tapped item. GetResourceColor supplies the text and separator colors from resource dictionaries.
 */
using System.ComponentModel;
using BeldaRo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BeldaRo.Data.Configuration.CountriesOutput;
using Rg.Plugins.Popup.Extensions;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.CommunityToolkit.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.CommunityToolkit.UI.Views;
using BeldaRo.Services;
using BeldaRo.Views.Interface;
using Refit;
using Xamarin.Essentials;
using Xamarin.CommunityToolkit.Effects.Core;
using System.Net.Http;
using BeldaRo.Behaviors;
using BeldaRo.Extensions;
using Acr.UserDialogs;

namespace BeldaRo.Views
{
    public partial class SendMoneyPage : ContentPage, IBackPage
    {
        private DataTemplate CreateCountryItemTemplate()
        {
            // The factory lambda runs once for each rendered item, so every row gets its own
            // recognizer and views, with the country item as their BindingContext.
            return new DataTemplate(() =>
            {
                var countrySelected = new TapGestureRecognizer
                {
                    NumberOfTapsRequired = 1
                };
                countrySelected.Tapped += countrySelected_Tapped;
                // Binding "." passes the whole bound country object as the tap's command
                // parameter, so the Tapped handler can tell which item was chosen.
                countrySelected.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                var grid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(35) },
                        new ColumnDefinition { Width = GridLength.Star }
                    },
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(40) }
                    },
                    RowSpacing = 0,
                    Padding = new Thickness(10, 0)
                };
                // The recognizer sits on the grid, so taps on the flag, the label or the padding
                // all count, while the separator below lies outside it.
                grid.GestureRecognizers.Add(countrySelected);

                var flagImage = new Image
                {
                    Aspect = Aspect.AspectFit
                };
                // Only the first currency's flag is bound, so a country with several currencies
                // shows one image.
                flagImage.SetBinding(Image.SourceProperty, new Binding("Currencies[0].FlagUrl"));
                Grid.SetColumn(flagImage, 0);
                grid.Children.Add(flagImage);

                var descriptionLabel = new Label
                {
                    FontFamily = "MontserratSemiBold",
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    TextColor = GetResourceColor("CharcoalGray"),
                    Margin = new Thickness(10, 0, 0, 0),
                    LineBreakMode = LineBreakMode.WordWrap
                };
                descriptionLabel.SetBinding(Label.TextProperty, new Binding("Description"));
                Grid.SetColumn(descriptionLabel, 1);
                grid.Children.Add(descriptionLabel);

                var separator = new BoxView
                {
                    HeightRequest = 1,
                    BackgroundColor = GetResourceColor("RollingStone30"),
                    Margin = new Thickness(0, -5, 0, 0)
                };

                // Margins of -10 left and right widen the stack past the cell edges so the
                // separator spans the full width. The grid's 10-unit padding brings the flag and
                // text back in line.
                var container = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Margin = new Thickness(-10, 0, -10, -6),
                    Padding = new Thickness(0)
                };
                container.Children.Add(grid);
                container.Children.Add(separator);

                return container;
            });
        }

        private Color GetResourceColor(string key)
        {
            // A color in the page's resources takes precedence over the application's, so a page
            // can override a shared key. A non-Color value fails the cast.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (Color)value;

            return (Color)Application.Current.Resources[key];
        }
    }
}
