/*
 * Builds, in code, the row template for a city list on the cash pickup page. Each row shows a
 * location icon beside the item's CityState text, with a thin separator below. Tapping a row sends
 * its data item to SelectCityCommand on the view model behind CashPickupContent. Colours come from
 * FindResource, which checks page resources before application resources.
 */
using BeldaRo.Controls;
using BeldaRo.CustomForms;
using BeldaRo.Data.Payer.PayerOutput;
using BeldaRo.Extensions;
using BeldaRo.Services;
using BeldaRo.Utils;
using BeldaRo.Views.Interface;
using Plugin.Multilingual;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Views
{
    public partial class CashPickupHomeDeliveryPage : ContentPage, IBackPage
	{
        /// <summary>
        /// The expression body builds a new DataTemplate on every read, so read it once when
        /// assigning it.
        /// </summary>
        private DataTemplate CityItemTemplate => new DataTemplate(() =>
        {
            var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            // The source is CashPickupContent, not the row, because the row's BindingContext is a
            // city item rather than the view model that holds the command.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.SelectCityCommand", source: CashPickupContent));
            // "." passes the whole bound city item as the command parameter.
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

            var grid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(30) },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };

            var icon = new Image
            {
                Source = ImageSource.FromFile("ic_location.png"),
                WidthRequest = 30
            };
            Grid.SetColumn(icon, 0);
            grid.Children.Add(icon);

            var cityLabel = new Label
            {
                TextColor = (Color)FindResource("CharcoalGray")
            };
            cityLabel.SetBinding(Label.TextProperty, new Binding("CityState"));
            Grid.SetColumn(cityLabel, 1);
            grid.Children.Add(cityLabel);

            var separator = new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = (Color)FindResource("White80"),
                Margin = new Thickness(0, 10, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start
            };

            var item = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Padding = new Thickness(0, 3)
            };
            // The recognizer sits on the outer StackLayout, so taps on the icon, the text or the
            // separator area all select the city.
            item.GestureRecognizers.Add(tap);
            item.Children.Add(grid);
            item.Children.Add(separator);
            return item;
        });

        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // Reached when the page has no resource dictionary or lacks the key.
            return Application.Current.Resources[key];
        }
    }
}
