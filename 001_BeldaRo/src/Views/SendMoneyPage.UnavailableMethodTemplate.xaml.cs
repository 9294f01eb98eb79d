/*
 * Builds a reusable row template for payment methods, where each row shows an icon, the method's
 * name and an availability message, all bound to the item's properties. The grid has three
 * columns. A fixed icon column holds both a bank and a card image, and the item's ShowBankImg and
 * ShowCardImg flags decide which one is visible. An auto-sized column holds the name, and a star
 * column takes the remaining width for the message. Text colour and icon tint both follow
 * ColorAvailable.
 */
using BeldaRo.Data;
using BeldaRo.Models;
using BeldaRo.ViewModels;
using BeldaRo.Views.Interface;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Views
{
    public partial class SendMoneyPage : ContentPage, IBackPage
    {
        private DataTemplate CreateNotAvailablePaymentMethodTemplate()
        {
            // The factory lambda runs once for each row that is realised, so every item gets its
            // own controls bound to its own context.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    RowSpacing = 0,
                    HorizontalOptions = LayoutOptions.Center,
                    WidthRequest = 400
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // 33 units leaves a small margin around the 30-high icons. Column 1 sizes to the
                // name, and column 2 absorbs whatever width is left, so the message wraps there.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(33) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var bankImage = new Image
                {
                    Aspect = Aspect.AspectFit,
                    HeightRequest = 30
                };
                Grid.SetRow(bankImage, 0);
                // This shares cell (0,0) with the card image. If both Show flags are true the
                // icons overlap, and if both are false the column stays 33 wide but empty.
                Grid.SetColumn(bankImage, 0);
                bankImage.SetBinding(Image.SourceProperty, new Binding("BankImg", BindingMode.TwoWay));
                bankImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowBankImg", BindingMode.TwoWay));
                // The tint comes from the same binding as the label text colour, so the icon and
                // text always change colour together.
                bankImage.SetBinding(IconTintColorEffect.TintColorProperty, new Binding("ColorAvailable"));
                grid.Children.Add(bankImage);

                var cardImage = new Image
                {
                    Aspect = Aspect.AspectFit,
                    HeightRequest = 30
                };
                Grid.SetRow(cardImage, 0);
                Grid.SetColumn(cardImage, 0);
                cardImage.SetBinding(Image.SourceProperty, new Binding("CardImg", BindingMode.TwoWay));
                cardImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowCardImg", BindingMode.TwoWay));
                cardImage.SetBinding(IconTintColorEffect.TintColorProperty, new Binding("ColorAvailable"));
                grid.Children.Add(cardImage);

                var nameLabel = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Start,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    LineBreakMode = LineBreakMode.NoWrap,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    FontFamily = "MontserratMedium"
                };
                Grid.SetRow(nameLabel, 0);
                Grid.SetColumn(nameLabel, 1);
                nameLabel.SetBinding(Label.TextProperty, new Binding("SenderPaymentMethodName", BindingMode.TwoWay));
                nameLabel.SetBinding(Label.TextColorProperty, new Binding("ColorAvailable"));
                AutomationProperties.SetIsInAccessibleTree(nameLabel, true);
                // Screen readers get the method name as both the accessible name and the help
                // text.
                nameLabel.SetBinding(AutomationProperties.NameProperty, new Binding("SenderPaymentMethodName", BindingMode.TwoWay));
                nameLabel.SetBinding(AutomationProperties.HelpTextProperty, new Binding("SenderPaymentMethodName", BindingMode.TwoWay));
                grid.Children.Add(nameLabel);

                var availableLabel = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.End,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    LineBreakMode = LineBreakMode.WordWrap,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    FontFamily = "MontserratMedium"
                };
                Grid.SetRow(availableLabel, 0);
                Grid.SetColumn(availableLabel, 2);
                availableLabel.SetBinding(Label.TextProperty, new Binding("AvailableLabel", BindingMode.TwoWay));
                availableLabel.SetBinding(Label.TextColorProperty, new Binding("ColorAvailable"));
                // The page's resources are checked first, so a page-level converter overrides the
                // application one. If neither holds the key, the application dictionary indexer
                // throws.
                var booleanNegateConverter = Resources.TryGetValue("booleanNegateConverter", out var resource)
                    ? resource
                    : Application.Current.Resources["booleanNegateConverter"];
                // The cast throws if the resource is not an IValueConverter. After negation,
                // IsAvailable false shows the message and true hides it.
                availableLabel.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("IsAvailable", BindingMode.TwoWay, (IValueConverter)booleanNegateConverter));
                AutomationProperties.SetIsInAccessibleTree(availableLabel, true);
                availableLabel.SetBinding(AutomationProperties.NameProperty, new Binding("AvailableLabel", BindingMode.TwoWay));
                availableLabel.SetBinding(AutomationProperties.HelpTextProperty, new Binding("AvailableLabel", BindingMode.TwoWay));
                grid.Children.Add(availableLabel);

                // The grid becomes the root view of one row.
                return grid;
            });
        }
    }
}
