/*
 * Builds the data template for one address suggestion row: a location icon and a description label
 * side by side, with a thin separator below. Tapping anywhere on the row runs the
 * SelectAddressCommand found on the BindingContext of CashPickupContent, passing the tapped
 * suggestion item.
 */
using BeldaRo.Views.Interface;
using Xamarin.Forms;

namespace BeldaRo.Views
{
    public partial class EditSenderAddressPage : ContentPage,IBackPage
    {
        private DataTemplate CreateAddressSuggestionTemplate()
        {
            // The factory runs once for each row view created, so every row gets its own gesture
            // and controls.
            return new DataTemplate(() =>
            {
                var tapGesture = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
                // The row's own BindingContext is the suggestion item, so the binding reaches the
                // command through CashPickupContent's BindingContext instead.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.SelectAddressCommand", source: CashPickupContent));
                // The path "." passes the whole suggestion item as the command parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                var locationIcon = new Image
                {
                    Source = ImageSource.FromFile("ic_location.png"),
                    WidthRequest = 30
                };
                Grid.SetColumn(locationIcon, 0);

                var descriptionLabel = new Label
                {
                    TextColor = (Color)Application.Current.Resources["CharcoalGray"]
                };
                descriptionLabel.SetBinding(Label.TextProperty, new Binding("Description"));
                Grid.SetColumn(descriptionLabel, 1);

                var rowGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(30) },
                        new ColumnDefinition { Width = GridLength.Auto }
                    }
                };
                rowGrid.Children.Add(locationIcon);
                rowGrid.Children.Add(descriptionLabel);

                var separator = new BoxView
                {
                    HeightRequest = 1,
                    BackgroundColor = (Color)Application.Current.Resources["White80"],
                    Margin = new Thickness(0, 10, 0, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start
                };

                var container = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Spacing = 0,
                    Padding = new Thickness(0, 3)
                };
                // The gesture sits on the outer container, so taps on the icon, the label or the
                // padding all trigger the command.
                container.GestureRecognizers.Add(tapGesture);
                container.Children.Add(rowGrid);
                container.Children.Add(separator);
                return container;
            });
        }
    }
}
