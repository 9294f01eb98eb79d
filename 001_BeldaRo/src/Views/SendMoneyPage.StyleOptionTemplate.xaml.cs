/*
 * Builds in code the item template for the page's style options: each item is a radio button whose
 * grid shows a title, a delivery text and optional bank and card images. The button's checked,
 * opacity and enabled states bind to the item's own binding context, while the labels, images and
 * tap parameter bind to the nearest ancestor context of type StyleOptionViewModel. A tap passes
 * the option's StyleId to TapGestureRecognizer_Tapped_1, and a visual state group recolors the
 * title as the selection changes. Resources are looked up on the page first, then on the
 * application.
 */
using BeldaRo.CustomForms;
using BeldaRo.Data.Configuration.CountriesOutput;
using BeldaRo.Helpers;
using BeldaRo.Models;
using BeldaRo.ViewModels;
using Plugin.Fingerprint.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SendMoneyPage : ContentPage, Interface.IBackPage
    {
        private DataTemplate CreateStyleOptionTemplate()
        {
            // The factory runs once for each created item, so every option gets its own controls,
            // tap recognizer, name scope and visual states rather than sharing instances.
            return new DataTemplate(() =>
            {
                // All options share one group name, so checking one radio button unchecks the
                // others in that group.
                var radio = new RadioButton
                {
                    ControlTemplate = (ControlTemplate)FindStaticResource("ThemeRadioTemplate"),
                    WidthRequest = 120d,
                    GroupName = "StyleOptions"
                };
                // These three bindings give no source, so they resolve against the binding context
                // of the item the template is applied to.
                radio.SetBinding(RadioButton.IsCheckedProperty, new Binding("IsDefault"));
                radio.SetBinding(VisualElement.OpacityProperty, new Binding("Opacity"));
                radio.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsAvailable"));

                var tap = new TapGestureRecognizer();
                // The StyleId reaches the Tapped handler as the event's parameter; the handler is
                // attached to the event, not to a command.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty,
                    new Binding("StyleId", BindingMode.TwoWay, source: StyleOptionSource()));
                tap.Tapped += TapGestureRecognizer_Tapped_1;
                radio.GestureRecognizers.Add(tap);

                // Row 0 holds the title, row 1 the delivery text at a fixed 35 units, and row 2
                // the images, so delivery texts line up across options whatever the title length.
                var grid = new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = new GridLength(35d) },
                        new RowDefinition { Height = GridLength.Auto }
                    },
                    RowSpacing = 3d,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    WidthRequest = 120d,
                    Padding = new Thickness(0d),
                    Margin = new Thickness(0d, 0d, 0d, 0d)
                };

                var title = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Body, typeof(Label)),
                    LineBreakMode = LineBreakMode.WordWrap,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontFamily = "MontserratBold"
                };
                Grid.SetRow(title, 0);
                title.SetBinding(Label.TextProperty,
                    new Binding("StyleName", BindingMode.TwoWay, source: StyleOptionSource()));
                title.SetBinding(Label.TextColorProperty,
                    new Binding("TextColor", BindingMode.TwoWay, source: StyleOptionSource()));
                grid.Children.Add(title);

                var delivery = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    TextColor = (Color)FindStaticResource("CharcoalGray"),
                    LineBreakMode = LineBreakMode.WordWrap,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontFamily = "MontserratMedium"
                };
                Grid.SetRow(delivery, 1);
                delivery.SetBinding(Label.TextProperty,
                    new Binding("DeliveryTxt", BindingMode.TwoWay, source: StyleOptionSource()));
                grid.Children.Add(delivery);

                var images = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.End,
                    Padding = new Thickness(0d),
                    Spacing = 0d
                };
                Grid.SetRow(images, 2);

                var bankImage = new Image
                {
                    HeightRequest = 25d,
                    Aspect = Aspect.AspectFit,
                    VerticalOptions = LayoutOptions.End,
                    HorizontalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0d, 0d, 5d, 0d)
                };
                // The bank and card images each have their own visibility binding, so an option
                // can show either, both or neither; the 5-unit right margin separates the bank
                // image from the card image when both show.
                bankImage.SetBinding(Image.SourceProperty,
                    new Binding("BankImg", BindingMode.TwoWay, source: StyleOptionSource()));
                bankImage.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("ShowBankImg", source: StyleOptionSource()));
                images.Children.Add(bankImage);

                var cardImage = new Image
                {
                    HeightRequest = 25d,
                    Aspect = Aspect.AspectFit,
                    VerticalOptions = LayoutOptions.End,
                    HorizontalOptions = LayoutOptions.Center
                };
                cardImage.SetBinding(Image.SourceProperty,
                    new Binding("CardImg", BindingMode.TwoWay, source: StyleOptionSource()));
                cardImage.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("ShowCardImg", source: StyleOptionSource()));
                images.Children.Add(cardImage);

                grid.Children.Add(images);
                radio.Content = grid;

                // Setters with a TargetName look the target up by name in the scope of the element
                // that holds the visual states, so the scope goes on the radio button and the
                // title is registered there as "RTitle".
                var nameScope = new NameScope();
                NameScope.SetNameScope(radio, nameScope);
                ((INameScope)nameScope).RegisterName("RTitle", title);
                // The label takes the registered name as its StyleId only when no StyleId is
                // already set.
                if (title.StyleId == null)
                {
                    title.StyleId = "RTitle";
                }

                var checkedState = new VisualState { Name = "Checked" };
                // In the Checked state the setter gives the title label its own text color,
                // distinct from the Unchecked one below.
                checkedState.Setters.Add(new Setter
                {
                    TargetName = "RTitle",
                    Property = RadioButton.TextColorProperty,
                    Value = Color.FromHex("#57B04C")
                });

                var uncheckedState = new VisualState { Name = "Unchecked" };
                uncheckedState.Setters.Add(new Setter
                {
                    TargetName = "RTitle",
                    Property = RadioButton.TextColorProperty,
                    Value = Color.FromHex("#38404A")
                });

                var checkedStates = new VisualStateGroup { Name = "CheckedStates" };
                checkedStates.States.Add(checkedState);
                checkedStates.States.Add(uncheckedState);

                // The group holds the Checked and Unchecked states that the radio button enters as
                // IsChecked changes, so the title color follows the selection.
                VisualStateManager.SetVisualStateGroups(radio, new VisualStateGroupList { checkedStates });

                return radio;
            });
        }

        private static RelativeBindingSource StyleOptionSource()
        {
            // Level 1 selects the first ancestor whose binding context is a StyleOptionViewModel;
            // each call creates a new source object for one binding.
            return new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(StyleOptionViewModel), 1);
        }

        /// <summary>
        /// The page's dictionary wins when both have the key; otherwise the application's
        /// dictionary is read through its indexer, which throws if the key is absent there too.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            return Application.Current.Resources[key];
        }
    }
}
