/*
 * Builds in code the visual tree for one payer entry: a card holding a logo, a stack of text
 * details and a trailing arrow, wrapped in a plain vertical StackLayout that is returned. Nearly
 * every binding has no explicit source, so it resolves against whatever BindingContext the
 * returned root is given, which flows down to each child. The one exception is the branch-count
 * label, which reads the page-level CashPickupContent instead of the item. A tap on the card
 * raises TapGestureRecognizer_Tapped_1 with the item's payerId as the command parameter. Colours
 * and the negate converter come from FindResource, so those resource keys must resolve at build
 * time.
 */
using BeldaRo.Views.Interface;
using Xamarin.Forms;
using XF.Material.Forms.UI;

namespace BeldaRo.Views
{
    public partial class CashPickupHomeDeliveryPage : ContentPage, IBackPage
    {
        /// <summary>
        /// Each call creates a fresh, unshared set of views, so no state carries over between items
        /// built by this method.
        /// </summary>
        private object LoadDataTemplate()
        {
            var root = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                Padding = 0,
                Margin = 0,
            };
            var card = new MaterialCard();
            // IsEnabled and Opacity are both driven by the bound item through isAvailable and
            // opacity, so the item itself decides how an unavailable payer looks.
            card.SetBinding(VisualElement.IsEnabledProperty, new Binding("isAvailable"));
            card.SetBinding(VisualElement.OpacityProperty, new Binding("opacity"));
            card.Margin = new Thickness(10, 3, 10, 10);
            card.CornerRadius = 8;
            card.Elevation = 4;
            card.IsClippedToBounds = true;
            card.Padding = 0;
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.NumberOfTapsRequired = 1;
            tapGestureRecognizer.Tapped += TapGestureRecognizer_Tapped_1;
            // The handler receives payerId through the tap event's Parameter, which carries
            // CommandParameter. That lets one shared handler tell which payer was tapped.
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("payerId"));
            card.GestureRecognizers.Add(tapGestureRecognizer);
            // The three columns are a fixed 100 for the logo, a star column for details and a
            // fixed 40 for the arrow. With the left margin of 17, a card of inner width 300 leaves
            // 300 − 17 − 100 − 40 = 143 for the details column.
            var layoutGrid = new Grid()
            {
                ColumnDefinitions = new ColumnDefinitionCollection() { new ColumnDefinition() { Width = new GridLength(100, GridUnitType.Absolute) },new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) },new ColumnDefinition() { Width = new GridLength(40, GridUnitType.Absolute) } },
                RowDefinitions = new RowDefinitionCollection() { new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) } },
                RowSpacing = 0,
                Padding = new Thickness(0, 5),
                Margin = new Thickness(17, 5, 0, 5),
            };
            card.Content = layoutGrid;
            var logoImage = new Image();
            layoutGrid.Children.Add(logoImage);
            Grid.SetColumn(logoImage, 0);
            logoImage.SetBinding(Image.SourceProperty, new Binding("logoUrl", BindingMode.OneWay));
            // The 100 width matches the fixed first column, so the logo fills its column.
            logoImage.WidthRequest = 100;
            logoImage.VerticalOptions = LayoutOptions.Center;
            var detailsStack = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 3,
            };
            layoutGrid.Children.Add(detailsStack);
            Grid.SetColumn(detailsStack, 1);
            // This is a small row with a 20-wide badge icon followed by an auto-width group name,
            // shown only while IsBetterRate is true.
            var betterRateGrid = new Grid()
            {
                ColumnDefinitions = new ColumnDefinitionCollection() { new ColumnDefinition() { Width = new GridLength(20, GridUnitType.Absolute) },new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) } },
            };
            detailsStack.Children.Add(betterRateGrid);
            betterRateGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBetterRate"));
            betterRateGrid.HorizontalOptions = LayoutOptions.FillAndExpand;
            var betterRateImage = new Image()
            {
                Source = new global::Xamarin.Forms.ImageSourceConverter().ConvertFromInvariantString("ic_better.png") as global::Xamarin.Forms.ImageSource,
                WidthRequest = 20,
            };
            betterRateGrid.Children.Add(betterRateImage);
            Grid.SetColumn(betterRateImage, 0);
            var fxGroupLabel = new Label();
            betterRateGrid.Children.Add(fxGroupLabel);
            Grid.SetColumn(fxGroupLabel, 1);
            fxGroupLabel.SetBinding(Label.TextProperty, new Binding("fxGroupName"));
            // The colour lookup is cast straight to Color, so the FunGreen key must map to a Color
            // resource.
            fxGroupLabel.TextColor = (Color)FindResource("FunGreen");
            fxGroupLabel.TextTransform = TextTransform.Uppercase;
            fxGroupLabel.VerticalOptions = LayoutOptions.Center;
            fxGroupLabel.VerticalTextAlignment = TextAlignment.Center;
            fxGroupLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            fxGroupLabel.FontFamily = "MontserratBold";
            AutomationProperties.SetIsInAccessibleTree(fxGroupLabel, true);
            // The same fxGroupName value is used for display, accessible name and help text, so
            // screen readers announce exactly what is shown.
            fxGroupLabel.SetBinding(AutomationProperties.NameProperty, new Binding("fxGroupName"));
            fxGroupLabel.SetBinding(AutomationProperties.HelpTextProperty, new Binding("fxGroupName"));
            var payerNameLabel = new Label();
            detailsStack.Children.Add(payerNameLabel);
            payerNameLabel.SetBinding(Label.TextProperty, new Binding("payerName"));
            payerNameLabel.TextColor = (Color)FindResource("CharcoalGray");
            payerNameLabel.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            payerNameLabel.FontFamily = "MontserratMedium";
            payerNameLabel.VerticalOptions = LayoutOptions.Center;
            payerNameLabel.VerticalTextAlignment = TextAlignment.Center;
            AutomationProperties.SetIsInAccessibleTree(payerNameLabel, true);
            payerNameLabel.SetBinding(AutomationProperties.NameProperty, new Binding("payerName"));
            payerNameLabel.SetBinding(AutomationProperties.HelpTextProperty, new Binding("payerName"));

            var branchCountLabel = new Label();
            detailsStack.Children.Add(branchCountLabel);
            branchCountLabel.SetBinding(Label.TextProperty, new Binding("BranchCountLabel"));
            // Visibility follows IsCashPickup on the BindingContext of CashPickupContent, not on
            // the item, so every item shows or hides its branch count together. The binding holds
            // the CashPickupContent reference that exists when this method runs.
            branchCountLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.IsCashPickup", source: CashPickupContent));
            branchCountLabel.TextColor = (Color)FindResource("CharcoalGray80");
            branchCountLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            branchCountLabel.FontFamily = "MontserratMedium";
            branchCountLabel.VerticalOptions = LayoutOptions.Center;
            branchCountLabel.VerticalTextAlignment = TextAlignment.Center;
            AutomationProperties.SetIsInAccessibleTree(branchCountLabel, true);
            branchCountLabel.SetBinding(AutomationProperties.NameProperty, new Binding("BranchCountLabel"));
            branchCountLabel.SetBinding(AutomationProperties.HelpTextProperty, new Binding("BranchCountLabel"));
            // This label and betterFxRateLabel below bind the same FxRateLabel text but have
            // opposite visibility, so exactly one of them shows. When IsBetterRate is true the
            // negate converter yields false, hiding this grey one and leaving the green bold one
            // visible. When it is false, the reverse happens.
            var fxRateLabel = new Label();
            detailsStack.Children.Add(fxRateLabel);
            fxRateLabel.SetBinding(Label.TextProperty, new Binding("FxRateLabel"));
            // The converter is looked up by key and cast to IValueConverter, so the resource must
            // implement that interface.
            fxRateLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBetterRate", converter: (IValueConverter)FindResource("booleanNegateConverter")));
            fxRateLabel.TextColor = (Color)FindResource("CharcoalGray80");
            fxRateLabel.TextTransform = TextTransform.Uppercase;
            fxRateLabel.VerticalOptions = LayoutOptions.Center;
            fxRateLabel.VerticalTextAlignment = TextAlignment.Center;
            fxRateLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            fxRateLabel.FontFamily = "MontserratMedium";
            AutomationProperties.SetIsInAccessibleTree(fxRateLabel, true);
            fxRateLabel.SetBinding(AutomationProperties.NameProperty, new Binding("FxRateLabel"));
            fxRateLabel.SetBinding(AutomationProperties.HelpTextProperty, new Binding("FxRateLabel"));
            var betterFxRateLabel = new Label();
            detailsStack.Children.Add(betterFxRateLabel);
            betterFxRateLabel.SetBinding(Label.TextProperty, new Binding("FxRateLabel"));
            // This label binds IsBetterRate directly, without the converter, which makes it the
            // highlighted counterpart of fxRateLabel.
            betterFxRateLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBetterRate"));
            betterFxRateLabel.TextColor = (Color)FindResource("FunGreen");
            betterFxRateLabel.TextTransform = TextTransform.Uppercase;
            betterFxRateLabel.VerticalOptions = LayoutOptions.Center;
            betterFxRateLabel.VerticalTextAlignment = TextAlignment.Center;
            betterFxRateLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            betterFxRateLabel.FontFamily = "MontserratBold";
            AutomationProperties.SetIsInAccessibleTree(betterFxRateLabel, true);
            betterFxRateLabel.SetBinding(AutomationProperties.NameProperty, new Binding("FxRateLabel"));
            betterFxRateLabel.SetBinding(AutomationProperties.HelpTextProperty, new Binding("FxRateLabel"));
            var arrowImage = new Image();
            layoutGrid.Children.Add(arrowImage);
            Grid.SetColumn(arrowImage, 2);
            // The arrow asks for a height of 40 but is drawn at Scale 0.5, so it appears about 20
            // high while still taking its full layout space in the 40-wide column.
            arrowImage.Source = new global::Xamarin.Forms.ImageSourceConverter().ConvertFromInvariantString("ic_arrow_next.png") as global::Xamarin.Forms.ImageSource;
            arrowImage.Scale = 0.5;
            arrowImage.Aspect = global::Xamarin.Forms.Aspect.AspectFit;
            arrowImage.HeightRequest = 40;
            arrowImage.VerticalOptions = LayoutOptions.Center;
            // The card is the root's only child. Because the root has zero padding and margin, the
            // card's own margin of 10, 3, 10, 10 sets the spacing between entries.
            root.Children.Add(card);
            return root;
        }
    }
}
