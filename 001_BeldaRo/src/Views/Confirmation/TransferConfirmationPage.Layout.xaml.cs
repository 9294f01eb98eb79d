/*
 * Builds the transfer confirmation page in code over a new TransferConfirmationViewModel. It has a
 * gradient backdrop, a header, and a scrollable summary of the result icon, message, amounts,
 * delivery date and tracking number. Detail, notify and receipt buttons are bound to the view
 * model's commands. The buttons hide while IsAnalysingStatus is true, through the negating
 * converter.
 */
using BeldaRo.Controls;
using BeldaRo.Converters;
using BeldaRo.Extensions;
using BeldaRo.ViewModels.Confirmation;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PancakeView;

namespace BeldaRo.Views.Confirmation
{
    public partial class TransferConfirmationPage : ContentPage
    {
        /// <summary>
        /// The two gradient stops run left to right, from Apple at offset 0.1 to FunGreen at offset
        /// 1.
        /// </summary>
        private Xamarin.Forms.PancakeView.GradientStop backgroundGradientColor1, backgroundGradientColor2;
        private PancakeView gradient;
        private HeaderNavigationSignInUpPage header;
        private Label L1, L2, L3;
        private Button ViewTransferDetailsBtn, NotifyRecipientBtn, ViewReceiptBtn;
        private Grid WrappBtns;

        /// <summary>
        /// Builds the page in code; the gradient is added first and spans both rows, so it draws
        /// behind the header and content.
        /// </summary>
        private void InitializeComponent()
        {
            var booleanNegateConverter = new BooleanNegateConverter();

            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this, true);
            Shell.SetNavBarIsVisible(this, false);
            Shell.SetTabBarIsVisible(this, false);
            BindingContext = new TransferConfirmationViewModel();

            Resources.Add("booleanNegateConverter", booleanNegateConverter);
            var buttonsContainerStyle = new Style(typeof(Grid));
            buttonsContainerStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent });
            buttonsContainerStyle.Setters.Add(new Setter { Property = Grid.ColumnSpacingProperty, Value = 16d });
            Resources.Add("ButtonsContainer", buttonsContainerStyle);

            var rootGrid = new Grid();
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            backgroundGradientColor1 = new Xamarin.Forms.PancakeView.GradientStop
            {
                Color = (Color)Application.Current.Resources["Apple"],
                Offset = 0.1f
            };
            backgroundGradientColor2 = new Xamarin.Forms.PancakeView.GradientStop
            {
                Color = (Color)Application.Current.Resources["FunGreen"],
                Offset = 1f
            };
            gradient = new PancakeView
            {
                Margin = new Thickness(-10, 0, -10, 0),
                BackgroundGradientStartPoint = new Point(0, 0),
                BackgroundGradientEndPoint = new Point(1, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                CornerRadius = new CornerRadius(8),
                BackgroundGradientStops = new Xamarin.Forms.PancakeView.GradientStopCollection
                {
                    backgroundGradientColor1,
                    backgroundGradientColor2
                }
            };
            Grid.SetRow(gradient, 0);
            Grid.SetRowSpan(gradient, 2);
            rootGrid.Children.Add(gradient);

            header = new HeaderNavigationSignInUpPage();
            Grid.SetRow(header, 0);
            header.SetValue(HeaderNavigationSignInUpPage.TitleProperty, "");
            header.SetValue(HeaderNavigationSignInUpPage.IsBackgroundVisibleProperty, false);
            header.SetBinding(HeaderNavigationSignInUpPage.HelpCommandProperty, "HelpCommand");
            header.SetBinding(HeaderNavigationSignInUpPage.CloseCommandProperty, "CloseCommand");
            header.SetValue(HeaderNavigationSignInUpPage.ImageProperty, "ic_close.png");
            AutomationProperties.SetIsInAccessibleTree(header, false);
            header.SetValue(HeaderNavigationSignInUpPage.ShowsProgressProperty, false);
            header.SetValue(HeaderNavigationSignInUpPage.CurrentStepProperty, 4);
            rootGrid.Children.Add(header);

            var scrollView = new ScrollView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(scrollView, 1);

            var contentGrid = new Grid
            {
                Margin = new Thickness(20, 0, 20, 0),
                Padding = new Thickness(0)
            };
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var summaryStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                Spacing = 0,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            Grid.SetRow(summaryStack, 0);

            var successIcon = new Image { Source = "ic_check", HeightRequest = 50, WidthRequest = 50 };
            successIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsCancelable", BindingMode.OneWay, booleanNegateConverter));
            summaryStack.Children.Add(successIcon);

            var cancelIcon = new Image { Source = "ic_cancel", HeightRequest = 50, WidthRequest = 50 };
            cancelIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsCancelable", BindingMode.OneWay));
            summaryStack.Children.Add(cancelIcon);

            var messageLabel = new Label
            {
                TextColor = Color.White,
                Margin = new Thickness(0, 20, 0, 0),
                HorizontalTextAlignment = TextAlignment.Center,
                FontFamily = "MontserratBold",
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
            };
            messageLabel.SetBinding(Label.TextProperty, new Binding("MsgToShow", BindingMode.OneWay));
            summaryStack.Children.Add(messageLabel);

            var amountStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center
            };

            var originAmountLabel = new Label
            {
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center,
                FontFamily = "MontserratMedium",
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
            };
            var originAmountSpan = new Span();
            originAmountSpan.SetBinding(Span.TextProperty, "ConvertedSqlData.OriAmount");
            var originCurrencySpan = new Span();
            originCurrencySpan.SetBinding(Span.TextProperty, "ConvertedSqlData.OriCurrency");
            var originText = new FormattedString();
            originText.Spans.Add(originAmountSpan);
            originText.Spans.Add(new Span { Text = " " });
            originText.Spans.Add(originCurrencySpan);
            originAmountLabel.FormattedText = originText;
            amountStack.Children.Add(originAmountLabel);

            var arrowImage = new Image
            {
                Source = "ic_arrow",
                VerticalOptions = LayoutOptions.Center,
                Scale = 0.3
            };
            arrowImage.SetValue(IconTintColorEffect.TintColorProperty, Color.White);
            amountStack.Children.Add(arrowImage);

            var destinationAmountLabel = new Label
            {
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center,
                FontFamily = "MontserratMedium",
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
            };
            var destinationAmountSpan = new Span();
            destinationAmountSpan.SetBinding(Span.TextProperty, "ConvertedSqlData.DestAmount");
            var destinationCurrencySpan = new Span();
            destinationCurrencySpan.SetBinding(Span.TextProperty, "ConvertedSqlData.DestCurrency");
            var destinationText = new FormattedString();
            destinationText.Spans.Add(destinationAmountSpan);
            destinationText.Spans.Add(new Span { Text = " " });
            destinationText.Spans.Add(destinationCurrencySpan);
            destinationAmountLabel.FormattedText = destinationText;
            amountStack.Children.Add(destinationAmountLabel);

            summaryStack.Children.Add(amountStack);

            var deliveryStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.Center,
                IsVisible = true
            };

            L1 = new Label
            {
                TextColor = Color.White,
                Text = Translate("TransferConfirmation_ExpectedDeliveryLabel"),
                VerticalOptions = LayoutOptions.Center,
                FontFamily = "MontserratRegular",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
            };
            deliveryStack.Children.Add(L1);

            L2 = new Label { TextColor = Color.White };
            L2.SetBinding(Label.TextProperty, new Binding("DeliveryDate", BindingMode.OneWay));
            L2.VerticalOptions = LayoutOptions.Center;
            L2.FontFamily = "MontserratBold";
            L2.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            deliveryStack.Children.Add(L2);

            summaryStack.Children.Add(deliveryStack);

            var trackingStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.Center
            };

            L3 = new Label
            {
                TextColor = Color.White,
                Text = Translate("OnHold_TrackingNumber"),
                VerticalOptions = LayoutOptions.Center,
                FontFamily = "MontserratRegular",
                FontSize = 25,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            trackingStack.Children.Add(L3);

            var pinNumberLabel = new Label { TextColor = Color.White };
            pinNumberLabel.SetBinding(Label.TextProperty, new Binding("PinNumber", BindingMode.OneWay));
            pinNumberLabel.VerticalOptions = LayoutOptions.Center;
            pinNumberLabel.FontFamily = "MontserratBold";
            pinNumberLabel.FontSize = 25;
            pinNumberLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;
            trackingStack.Children.Add(pinNumberLabel);

            summaryStack.Children.Add(trackingStack);

            var detailsContainer = new ContentView
            {
                Margin = new Thickness(30, 15, 30, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            detailsContainer.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAnalysingStatus", BindingMode.OneWay, booleanNegateConverter));

            ViewTransferDetailsBtn = new Button
            {
                BorderColor = Color.White,
                BorderWidth = 1,
                CornerRadius = 8,
                BackgroundColor = Color.Transparent
            };
            ViewTransferDetailsBtn.SetBinding(Button.CommandProperty, "ViewTransferDetailsCommand");
            ViewTransferDetailsBtn.Text = Translate("OnHold_TransferDetails");
            AutomationProperties.SetIsInAccessibleTree(ViewTransferDetailsBtn, true);
            AutomationProperties.SetName(ViewTransferDetailsBtn, Translate("Transfer_View_Receipt"));
            AutomationProperties.SetHelpText(ViewTransferDetailsBtn, Translate("Transfer_View_Receipt"));
            ViewTransferDetailsBtn.FontFamily = "MontserratBold";
            ViewTransferDetailsBtn.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button));
            ViewTransferDetailsBtn.TextColor = Color.White;
            detailsContainer.Content = ViewTransferDetailsBtn;
            summaryStack.Children.Add(detailsContainer);

            contentGrid.Children.Add(summaryStack);

            WrappBtns = new Grid
            {
                Padding = new Thickness(16, 8),
                Margin = new Thickness(0),
                Style = buttonsContainerStyle
            };
            Grid.SetRow(WrappBtns, 2);
            WrappBtns.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            WrappBtns.RowDefinitions.Add(new RowDefinition { Height = new GridLength(45) });
            WrappBtns.RowDefinitions.Add(new RowDefinition { Height = new GridLength(45) });

            var notifyContainer = new ContentView { Padding = new Thickness(0) };
            Grid.SetRow(notifyContainer, 0);
            Grid.SetColumn(notifyContainer, 0);
            notifyContainer.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAnalysingStatus", BindingMode.OneWay, booleanNegateConverter));

            NotifyRecipientBtn = new Button
            {
                BorderColor = Color.White,
                BorderWidth = 1,
                CornerRadius = 8,
                BackgroundColor = Color.White
            };
            NotifyRecipientBtn.SetBinding(Button.CommandProperty, "NotifyRecipientCommand");
            NotifyRecipientBtn.Text = Translate("Transfer_Notify_Receipt");
            AutomationProperties.SetIsInAccessibleTree(NotifyRecipientBtn, true);
            AutomationProperties.SetName(NotifyRecipientBtn, Translate("Transfer_Notify_Receipt"));
            AutomationProperties.SetHelpText(NotifyRecipientBtn, Translate("Transfer_Notify_Receipt"));
            NotifyRecipientBtn.FontFamily = "MontserratBold";
            NotifyRecipientBtn.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button));
            NotifyRecipientBtn.TextColor = (Color)Application.Current.Resources["FunGreen"];
            notifyContainer.Content = NotifyRecipientBtn;
            WrappBtns.Children.Add(notifyContainer);

            var receiptContainer = new ContentView { Padding = new Thickness(0) };
            Grid.SetRow(receiptContainer, 1);
            Grid.SetColumn(receiptContainer, 0);
            receiptContainer.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAnalysingStatus", BindingMode.OneWay, booleanNegateConverter));

            ViewReceiptBtn = new Button
            {
                BorderColor = Color.White,
                BorderWidth = 1,
                CornerRadius = 8,
                BackgroundColor = Color.White
            };
            ViewReceiptBtn.SetBinding(Button.CommandProperty, "ViewReceiptCommand");
            ViewReceiptBtn.Text = Translate("Transfer_View_Receipt");
            AutomationProperties.SetIsInAccessibleTree(ViewReceiptBtn, true);
            AutomationProperties.SetName(ViewReceiptBtn, Translate("Transfer_View_Receipt"));
            AutomationProperties.SetHelpText(ViewReceiptBtn, Translate("Transfer_View_Receipt"));
            ViewReceiptBtn.FontFamily = "MontserratBold";
            ViewReceiptBtn.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button));
            ViewReceiptBtn.TextColor = (Color)Application.Current.Resources["FunGreen"];
            receiptContainer.Content = ViewReceiptBtn;
            WrappBtns.Children.Add(receiptContainer);

            contentGrid.Children.Add(WrappBtns);

            scrollView.Content = contentGrid;
            rootGrid.Children.Add(scrollView);

            Content = rootGrid;
        }

        private static string Translate(string key)
        {
            // Resolves a localized string through the same markup extension XAML uses, with no
            // service provider.
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }
    }
}
