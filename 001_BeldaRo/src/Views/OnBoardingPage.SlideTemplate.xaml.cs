/*
 * Builds the slides of the onboarding carousel and moves through them with a button.
 * CreateSlideTemplate returns a DataTemplate whose factory lays out one item: an image on top,
 * then a title and a details label, all bound by property name to that item. FindColor supplies
 * the label colours, checking the page's resources before the application's. The click handler
 * moves carrusel forward one slide and sets indicatorView to the same position, since the code
 * does not link the two.
 */
using static BeldaRo.Constants;
using BeldaRo.Extensions;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnBoardingPage : ContentPage
    {
        public static string TAG = nameof(OnBoardingPage);

        private void ChangeLanguageButton_Clicked(object sender, EventArgs e)
        {
        
            // With 3 items, positions 0 and 1 advance by one, while position 2 gives 2+1=3, which
            // is not below 3, so the carousel wraps back to 0.
            int currentPosition = carrusel.Position;
            ((Button)sender).FadeTo(0, 0);

                // ItemsSource is only an IEnumerable, so the items are counted by walking them.
                if(currentPosition+1< carrusel.ItemsSource.Cast<object>().Count())
                {
                    carrusel.ScrollTo(currentPosition+1);
                    // The indicator is given the same target position so its dots match the slide
                    // scrolled to.
                    indicatorView.Position = currentPosition+1;
                }
                else
                {
                    carrusel.ScrollTo(0);
                    indicatorView.Position = 0;
                }


        }

        private DataTemplate CreateSlideTemplate()
        {
            // The factory runs for each item, so every slide gets its own grid and controls.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    RowSpacing = 0,
                    RowDefinitions = (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("6*,4*")
                };

                var image = new Image
                {
                    Margin = new Thickness(35, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                // Binding paths resolve against each carousel item, which must expose ImageSource,
                // Title and Details.
                image.SetBinding(Image.SourceProperty, "ImageSource");
                Grid.SetRow(image, 0);
                grid.Children.Add(image);

                var textStack = new StackLayout
                {
                    Margin = new Thickness(24, 0),
                    Spacing = 24,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetRow(textStack, 1);

                var titleLabel = new Label
                {
                    FontFamily = "AllerBold",
                    FontSize = Device.RuntimePlatform == Device.Android
                        ? 17
                        : Device.GetNamedSize(NamedSize.Header, typeof(Label)),
                    HorizontalTextAlignment = TextAlignment.Center,
                    TextColor = FindColor("FunGreen")
                };
                AutomationProperties.SetIsInAccessibleTree(titleLabel, true);
                // The title's text is also bound to its accessible name and help text.
                titleLabel.SetBinding(AutomationProperties.NameProperty, "Title");
                titleLabel.SetBinding(AutomationProperties.HelpTextProperty, "Title");
                titleLabel.SetBinding(Label.TextProperty, "Title");
                textStack.Children.Add(titleLabel);

                var detailsLabel = new Label
                {
                    FontFamily = "MontserratRegular",
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    HorizontalTextAlignment = TextAlignment.Center,
                    TextColor = FindColor("SecondaryColor")
                };
                AutomationProperties.SetIsInAccessibleTree(detailsLabel, true);
                detailsLabel.SetBinding(AutomationProperties.NameProperty, "Details");
                detailsLabel.SetBinding(AutomationProperties.HelpTextProperty, "Details");
                detailsLabel.SetBinding(Label.TextProperty, "Details");
                textStack.Children.Add(detailsLabel);

                grid.Children.Add(textStack);
                return grid;
            });
        }

        /// <summary>
        /// Keys in the page's own resources take precedence; otherwise the application resources
        /// are used, and the value is cast to Color.
        /// </summary>
        private Color FindColor(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (Color)value;
            return (Color)Application.Current.Resources[key];
        }
    }
}
