/*
 * Builds, in code, the item template for the page's list of countries. Each item is a tappable row
 * with a flag image and a description label, and a thin divider line sits below it. A tap anywhere
 * on the row goes to the page's countrySelected_Tapped handler, with the bound country item as the
 * command parameter.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BeldaRo.ViewModels;
using BeldaRo.Data.Configuration.CountriesOutput;
using BeldaRo.Views.Interface;
using BeldaRo.Services;
using Xamarin.Essentials;
using BeldaRo.Extensions;

namespace BeldaRo.Views
{
    public partial class SendMoneyPage : ContentPage, IBackPage
    {
        private DataTemplate CreatePopularCountryItemTemplate()
        {
            // The factory lambda runs once for each item view the list creates, so every row gets
            // its own views and its own tap recognizer.
            return new DataTemplate(() =>
            {
                var countrySelected = new TapGestureRecognizer
                {
                    NumberOfTapsRequired = 1
                };
                countrySelected.Tapped += countrySelected_Tapped;
                // The "." path binds the whole bound item, so the tap handler receives the country
                // object itself and not one of its properties.
                countrySelected.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                var flag = new Image
                {
                    Aspect = Aspect.AspectFit
                };
                // Only the flag of the first entry in Currencies is shown.
                flag.SetBinding(Image.SourceProperty, new Binding("Currencies[0].FlagUrl"));
                Grid.SetColumn(flag, 0);

                var description = new Label
                {
                    FontFamily = "MontserratSemiBold",
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    TextColor = (Color)Application.Current.Resources["FunGreen"],
                    Margin = new Thickness(10, 0, 0, 0),
                    LineBreakMode = LineBreakMode.WordWrap
                };
                description.SetBinding(Label.TextProperty, new Binding("Description"));
                Grid.SetColumn(description, 1);

                // The flag column is a fixed 35 units wide and the description takes all the
                // remaining width. The row is a fixed 40 units high, so long descriptions wrap
                // within that height.
                var row = new Grid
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
                    Padding = new Thickness(10, 5)
                };
                // The recognizer is attached to the grid rather than to the image or label, so a
                // tap on the padding also counts.
                row.GestureRecognizers.Add(countrySelected);
                row.Children.Add(flag);
                row.Children.Add(description);

                var divider = new BoxView
                {
                    HeightRequest = 1,
                    BackgroundColor = (Color)Application.Current.Resources["RollingStone30"],
                    Margin = new Thickness(0, -5, 0, 0)
                };

                var container = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Margin = new Thickness(-10, 0, -10, -6),
                    Padding = new Thickness(0)
                };
                container.Children.Add(row);
                container.Children.Add(divider);

                return container;
            });
        }
    }
}
