/*
 * Builds in code the view for one card of the rate list. On the left are two overlapping currency
 * logos; on the right are two text lines, all bound to properties of the item. The whole card sits
 * inside a tappable container. LoadDataTemplate creates and returns that container, and calls
 * FindResource to look up named colours and styles. FindResource searches parentValues and then
 * the application resources. parentValues must be assigned before LoadDataTemplate runs, because
 * FindResource iterates it directly.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using XF.Material.Forms.UI;

namespace BeldaRo.Controls
{
    public partial class BestRatesList : CollectionView
    {
        private sealed partial class _Xamarin_Forms_DataTemplate
        {
            /// <summary>
            /// Elements searched in array order for resources; the first one whose dictionary
            /// contains the key wins.
            /// </summary>
            internal object[] parentValues;

            internal object LoadDataTemplate()
            {
                var tapGesture = new TapGestureRecognizer();
                // Tapping runs SelectedCommand and passes the item's FxRate as its parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("SelectedCommand"));
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("FxRate"));

                var originLogo = new Image
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Start,
                    Aspect = Aspect.AspectFit,
                    HeightRequest = 40d,
                    WidthRequest = 40d
                };
                Grid.SetColumn(originLogo, 0);
                originLogo.SetBinding(Image.SourceProperty, new Binding("OriCurrencyLogoUrl"));

                // Both logos share column 0. The -25 left margin and End alignment, against the
                // origin logo's Start, shift this one down and left so the two overlap diagonally.
                var destinationLogo = new Image
                {
                    HorizontalOptions = LayoutOptions.Center,
                    Margin = new Thickness(-25d, 0d, 0d, 0d),
                    VerticalOptions = LayoutOptions.End,
                    Aspect = Aspect.AspectFit,
                    HeightRequest = 40d,
                    WidthRequest = 40d
                };
                Grid.SetColumn(destinationLogo, 0);
                destinationLogo.SetBinding(Image.SourceProperty, new Binding("DestCurrencyLogoUrl"));

                var originCurrencySpan = new Span();
                originCurrencySpan.SetBinding(Span.TextProperty, new Binding("OriCurrency"));
                var originText = new FormattedString();
                originText.Spans.Add(originCurrencySpan);
                originText.Spans.Add(new Span { Text = " " });
                // The origin amount is a fixed literal, shown above the bound rate on the
                // destination line.
                originText.Spans.Add(new Span { Text = "1.00" });

                // The cast assumes the resource is a Color; a key found nowhere makes FindResource
                // throw.
                var originLabel = new Label
                {
                    FontFamily = "MontserratSemiBold",
                    TextColor = (Color)FindResource("CharcoalGray"),
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    FormattedText = originText
                };

                var destinationCurrencySpan = new Span();
                destinationCurrencySpan.SetBinding(Span.TextProperty, new Binding("DestCurrency"));
                var rateSpan = new Span();
                // "{0:f}" is fixed-point with the culture's default decimal count, so 4.9753
                // typically shows as "4.98".
                rateSpan.SetBinding(Span.TextProperty, new Binding("FxRate", stringFormat: "{0:f}"));
                var destinationText = new FormattedString();
                destinationText.Spans.Add(destinationCurrencySpan);
                destinationText.Spans.Add(new Span { Text = " " });
                destinationText.Spans.Add(rateSpan);

                var destinationLabel = new Label
                {
                    FontFamily = "MontserratSemiBold",
                    TextColor = (Color)FindResource("CharcoalGray"),
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    FormattedText = destinationText
                };

                var textStack = new StackLayout
                {
                    Orientation = StackOrientation.Vertical
                };
                Grid.SetColumn(textStack, 1);
                textStack.Children.Add(originLabel);
                textStack.Children.Add(destinationLabel);

                var grid = new Grid();
                // Star widths split the grid 1:2, so a 300-unit-wide grid gives 100 to the logos
                // and 200 to the text.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2d, GridUnitType.Star) });
                grid.Children.Add(originLogo);
                grid.Children.Add(destinationLogo);
                grid.Children.Add(textStack);

                var cardContent = new StackLayout
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Spacing = 2d,
                    Margin = new Thickness(10d, 0d, 10d, 0d)
                };
                cardContent.Children.Add(grid);

                var card = new MaterialCard
                {
                    Elevation = 4,
                    BorderColor = new Color(0.9411764740943909d, 0.9607843160629272d, 0.9607843160629272d, 1d),
                    Margin = new Thickness(5d, 3d, 5d, 13d),
                    Padding = new Thickness(5d),
                    CornerRadius = 8f,
                    IsClippedToBounds = true
                };
                // The style is applied after the initializer, so any setters it has for the
                // properties set above do not override those local values.
                card.Style = (Style)FindResource("UnselectedFrame");
                card.Content = cardContent;

                var container = new ContentView();
                // The gesture sits on the outer container, so a tap anywhere on it, including the
                // card's margin, fires the command.
                container.GestureRecognizers.Add(tapGesture);
                container.Content = card;
                return container;
            }

            private object FindResource(string key)
            {
                foreach (var parent in parentValues)
                {
                    // Entries that are not VisualElements, or have no Resources dictionary, are
                    // skipped.
                    if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                    {
                        return value;
                    }
                }

                // Application-level resources are checked only after every parent fails.
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                {
                    return appValue;
                }

                // No default is returned; a missing key stops template creation.
                throw new KeyNotFoundException($"Resource \"{key}\" not found.");
            }
        }
    }
}
