/*
 * Builds the validate-wire-transfer screen in code. A header row sits over a scroll view whose
 * body holds a validation-warning section and a processing-error section. IsErrorPage is bound
 * straight to one section's visibility and, through BooleanNegateConverter, to the other's, so
 * only one of them shows, and the whole root hides when IsVisibleGrdPpal is false.
 * InitializeComponent sets a new ValidateWireTransferViewModel as the binding context before it
 * builds anything, then assembles the page from small static helpers, so every binding path they
 * set resolves against that view model. The helpers read colours from
 * Application.Current.Resources and text from TranslateExtension at build time, so those resources
 * must be loaded before the page is constructed.
 */
using BeldaRo.Controls;
using BeldaRo.Converters;
using BeldaRo.Extensions;
using BeldaRo.ViewModels;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Views
{
    public partial class ValidateWireTransferPage : ContentPage
    {
        /// <summary>
        /// These are set only by InitializeComponent and are null before it runs. GrdPpal is the
        /// root content, and WrappBtns and WrappBtns2 are the button blocks of the warning and
        /// error sections.
        /// </summary>
        Grid GrdPpal, WrappBtns, WrappBtns2;
        /// <summary>
        /// header shows step 4 with no title or progress, and it routes its close and help taps to
        /// CloseCommand and HelpCommand.
        /// </summary>
        HeaderNavigationOnHoldPage header;
        /// <summary>
        /// LV0 and LV1 are the warning title and the broken-rule message, and LE0 and LE1 are the
        /// error title and its fixed subtitle.
        /// </summary>
        Label LV0, LV1, LE0, LE1;
        NavigationButton BtnModify, BtnTryAgain;
        Button BtnCancel, BtnCallus;

        /// <summary>
        /// Builds the whole page in code. The two sections share the body, and IsErrorPage decides
        /// which one shows: false shows the validation warning, true shows the processing error.
        /// </summary>
        private void InitializeComponent()
        {
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            Shell.SetTabBarIsVisible(this, false);
            Shell.SetNavBarIsVisible(this, false);
            Background = new SolidColorBrush(Color.White);
            BindingContext = new ValidateWireTransferViewModel();

            var booleanNegateConverter = new BooleanNegateConverter();
            Resources.Add("booleanNegateConverter", booleanNegateConverter);

            var buttonsContainer = new Style(typeof(Grid));
            buttonsContainer.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent });
            buttonsContainer.Setters.Add(new Setter { Property = Grid.ColumnSpacingProperty, Value = 16d });
            Resources.Add("ButtonsContainer", buttonsContainer);

            GrdPpal = new Grid();
            GrdPpal.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisibleGrdPpal", BindingMode.OneWay));
            GrdPpal.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            GrdPpal.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            header = new HeaderNavigationOnHoldPage();
            Grid.SetRow(header, 0);
            header.SetValue(HeaderNavigationOnHoldPage.TitleProperty, "");
            header.SetValue(HeaderNavigationOnHoldPage.IsBackgroundVisibleProperty, false);
            header.SetBinding(HeaderNavigationOnHoldPage.HelpCommandProperty, new Binding("HelpCommand"));
            header.SetBinding(HeaderNavigationOnHoldPage.CloseCommandProperty, new Binding("CloseCommand"));
            header.SetValue(HeaderNavigationOnHoldPage.ImageProperty, "ic_close.png");
            AutomationProperties.SetIsInAccessibleTree(header, false);
            header.SetValue(HeaderNavigationOnHoldPage.ShowsProgressProperty, false);
            header.SetValue(HeaderNavigationOnHoldPage.CurrentStepProperty, 4);
            GrdPpal.Children.Add(header);

            var scrollView = new ScrollView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(scrollView, 1);

            var body = new StackLayout
            {
                Margin = new Thickness(20, 40, 20, 0),
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // Validation warning
            var warningGrid = CreateSectionGrid();
            warningGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsErrorPage", BindingMode.OneWay, booleanNegateConverter));

            var warningStack = CreateMessageStack();
            warningStack.Children.Add(CreateIcon("img_compliance", AppColor("Alert")));

            LV0 = CreateTitleLabel("WarningTitle_Validation", AppColor("Alert"));
            warningStack.Children.Add(LV0);
            warningStack.Children.Add(CreateCodeErrorLabel(AppColor("Alert")));

            LV1 = CreateSubtitleLabel();
            LV1.SetBinding(Label.TextProperty, new Binding("MessageBrokeRule", BindingMode.OneWay));
            warningStack.Children.Add(LV1);
            warningGrid.Children.Add(warningStack);

            WrappBtns = CreateButtonsGrid(buttonsContainer);
            BtnModify = CreateNavigationButton("Modify");
            WrappBtns.Children.Add(CreateButtonCell(0, booleanNegateConverter, BtnModify));
            BtnCancel = CreateOutlinedButton("Cancel_Wire", "CancelCommand");
            WrappBtns.Children.Add(CreateButtonCell(1, booleanNegateConverter, BtnCancel));
            warningGrid.Children.Add(WrappBtns);
            body.Children.Add(warningGrid);

            // Processing error
            var errorGrid = CreateSectionGrid();
            errorGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsErrorPage", BindingMode.OneWay));

            var errorStack = CreateMessageStack();
            errorStack.Children.Add(CreateIcon("ic_fatalerror", AppColor("Monza")));

            LE0 = CreateTitleLabel("ErrorTitle_Validation", AppColor("Monza"));
            errorStack.Children.Add(LE0);
            errorStack.Children.Add(CreateCodeErrorLabel(AppColor("Monza")));

            LE1 = CreateSubtitleLabel();
            LE1.Text = Translate("ErrorSubtitle_Validation");
            errorStack.Children.Add(LE1);
            errorGrid.Children.Add(errorStack);

            WrappBtns2 = CreateButtonsGrid(buttonsContainer);
            BtnTryAgain = CreateNavigationButton("Try_Again");
            WrappBtns2.Children.Add(CreateButtonCell(0, booleanNegateConverter, BtnTryAgain));
            BtnCallus = CreateOutlinedButton("Transfer_Call_Us", "CallUsCommand");
            WrappBtns2.Children.Add(CreateButtonCell(1, booleanNegateConverter, BtnCallus));
            errorGrid.Children.Add(WrappBtns2);
            body.Children.Add(errorGrid);

            scrollView.Content = body;
            GrdPpal.Children.Add(scrollView);

            Content = GrdPpal;
        }

        /// <summary>
        /// Each call makes a new extension, so a key used for text, accessible name and help text
        /// is translated once for each use.
        /// </summary>
        private static string Translate(string key)
        {
            // The markup extension is called with no service provider, and its result is cast
            // straight to string.
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        /// <summary>
        /// Application.Current is read at call time, so it must already be set when the page is
        /// built.
        /// </summary>
        private static Color AppColor(string key)
        {
            // The indexer throws if the key is not in the application resources, and the cast
            // throws if the value is not a Color.
            return (Color)Application.Current.Resources[key];
        }

        private static Grid CreateSectionGrid()
        {
            // Both sections use this same grid, and only the IsErrorPage binding that the caller
            // adds tells them apart.
            var grid = new Grid
            {
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // Row 0 takes the free height for the message. Row 1 sizes to the button block below
            // it.
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            return grid;
        }

        private static StackLayout CreateMessageStack()
        {
            // The -40 top margin cancels the body's 40 top margin, so the centred message is not
            // pushed down by it.
            var stack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(0, -40, 0, 0),
                Padding = new Thickness(0),
                Spacing = 5,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            // Row 0 is the section grid's Star row, so the message centres in the height left
            // above the button block.
            Grid.SetRow(stack, 0);
            return stack;
        }

        private static Image CreateIcon(string source, Color tint)
        {
            // The string becomes a file image source through Forms' implicit conversion, so it
            // must name a bundled image.
            var image = new Image
            {
                Source = source,
                HeightRequest = 70,
                WidthRequest = 70
            };
            // The tint is set as an attached property. It only takes effect where the toolkit tint
            // effect is active for the image.
            image.SetValue(IconTintColorEffect.TintColorProperty, tint);
            return image;
        }

        private static Label CreateTitleLabel(string textKey, Color color)
        {
            // The text is translated once here, so it does not follow a later language change
            // unless the page is rebuilt.
            return new Label
            {
                TextColor = color,
                Text = Translate(textKey),
                Margin = new Thickness(0, 20, 0, 0),
                HorizontalTextAlignment = TextAlignment.Center,
                FontFamily = "MontserratBold",
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
            };
        }

        private static Label CreateCodeErrorLabel(Color color)
        {
            // Each section gets its own code label on the same two bindings, so both always carry
            // the same code, and only the visible section shows it.
            var label = new Label
            {
                TextColor = color,
                Margin = new Thickness(0, 20, 0, 0),
                HorizontalTextAlignment = TextAlignment.Center,
                FontFamily = "MontserratBold",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
            };
            // The code text and its visibility come from separate properties, so an empty code can
            // be hidden without clearing the text.
            label.SetBinding(Label.TextProperty, new Binding("CodeErrorMsj", BindingMode.OneWay));
            label.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowCodeErrorMsj", BindingMode.OneWay));
            return label;
        }

        private static Label CreateSubtitleLabel()
        {
            // The text is left unset because the warning caller binds it to MessageBrokeRule and
            // the error caller sets a fixed translation.
            return new Label
            {
                TextColor = AppColor("CharcoalGray"),
                Margin = new Thickness(0, 10, 0, 0),
                FontFamily = "MontserratSemiBold",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap
            };
        }

        private static Grid CreateButtonsGrid(Style style)
        {
            var grid = new Grid
            {
                Padding = new Thickness(16, 8),
                Style = style,
                VerticalOptions = LayoutOptions.End
            };
            // Row 1 of the section grid is Auto, so it takes exactly this block's height and keeps
            // the buttons at the bottom.
            Grid.SetRow(grid, 1);
            // The single Star column lets each button span the full width less 16 of padding on
            // each side.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            // There are two fixed 45-unit rows: row 0 for the filled button and row 1 for the
            // outlined one. With 8 padding above and below and the default row spacing of 6, the
            // block is 45+45+16+6 = 112 tall.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(45) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(45) });
            return grid;
        }

        private static ContentView CreateButtonCell(int row, IValueConverter converter, View content)
        {
            var cell = new ContentView { Padding = new Thickness(0) };
            // Callers put the filled button in row 0 and the outlined one in row 1, one per
            // 45-unit row.
            Grid.SetRow(cell, row);
            Grid.SetColumn(cell, 0);
            // The converter negates IsAnalysingStatus, so both buttons disappear while analysis
            // runs and return when it ends.
            cell.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAnalysingStatus", BindingMode.OneWay, converter));
            cell.Content = content;
            return cell;
        }

        private static NavigationButton CreateNavigationButton(string textKey)
        {
            var button = new NavigationButton();
            button.SetValue(NavigationButton.BackgroundSettingProperty, ButtonBackgroundSetting.Green);
            AutomationProperties.SetIsInAccessibleTree(button, true);
            AutomationProperties.SetName(button, Translate(textKey));
            AutomationProperties.SetHelpText(button, Translate(textKey));
            // Modify and Try again both bind NavigationCommand, so the view model alone decides
            // where each one leads.
            button.SetBinding(NavigationButton.CommandProperty, new Binding("NavigationCommand"));
            button.Text = Translate(textKey);
            return button;
        }

        private static Button CreateOutlinedButton(string textKey, string commandPath)
        {
            var button = new Button
            {
                BorderColor = AppColor("FunGreen"),
                BorderWidth = 2,
                CornerRadius = 8,
                BackgroundColor = Color.White
            };
            // commandPath is a property path on the view model: CancelCommand in the warning
            // section and CallUsCommand in the error one. A path the view model lacks leaves the
            // button with no command rather than throwing.
            button.SetBinding(Button.CommandProperty, new Binding(commandPath));
            button.Text = Translate(textKey);
            AutomationProperties.SetIsInAccessibleTree(button, true);
            AutomationProperties.SetName(button, Translate(textKey));
            AutomationProperties.SetHelpText(button, Translate(textKey));
            button.FontFamily = "MontserratBold";
            button.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button));
            // Only the displayed text is uppercased. The accessibility name and help text keep the
            // translated casing.
            button.TextTransform = TextTransform.Uppercase;
            button.TextColor = AppColor("FunGreen");
            return button;
        }
    }
}
