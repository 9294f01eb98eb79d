/*
 * Builds the whole help popup in code: a scrolling card whose grid holds a language selector, an
 * assistant image, a close button, a title, an FAQ button, customer-service texts and a stack of
 * three bordered contact options for chat, call and email. Every visible string and accessible
 * name comes from Translate, which evaluates a TranslateExtension directly, and every colour comes
 * from ResourceColor, so the application resources must be loaded before InitializeComponent runs.
 * Tap handlers are attached by method name as each control is made, and tapping outside the popup
 * does not dismiss it.
 */
using System;
using BeldaRo.CustomForms;
using BeldaRo.Enums;
using BeldaRo.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Views.PopUps
{
    /// <summary>
    /// Create a Help Popup for custom service.
    /// </summary>
    public partial class HelpPopUp : Xamarin.CommunityToolkit.UI.Views.Popup
    {
        /// <summary>
        /// These fields are set in InitializeComponent, because the layout is built in code.
        /// </summary>
        private Label LanguageToChangeLabel;
        /// <summary>
        /// Each field below is assigned once, in InitializeComponent; the frame-and-label pairs for
        /// chat, call and email are set together by one CreateContactFrame call each, the label
        /// through its out parameter.
        /// </summary>
        private Image closeImage;
        private Label NeedHelp_Label;
        private Label FequentQuestions_Label;
        private CustomFrame FAQFrame;
        private Label FAQ_Label;
        private Label CustomService_Label;
        private Label Hours_Label;
        private CustomFrame ChatFrame;
        private Label CHAT_Label;
        private CustomFrame CallFrame;
        private Label CALLUS_Label;
        private CustomFrame EmailFrame;
        private Label EMAILUS_Label;

        /// <summary>
        /// Build the popup layout.
        /// </summary>
        private void InitializeComponent()
        {
            var nextGradientButton = new LinearGradientBrush
            {
                StartPoint = new Point(0.51, -0.05),
                EndPoint = new Point(0.56, 1.51)
            };
            nextGradientButton.GradientStops.Add(new GradientStop { Color = ResourceColor("Apple"), Offset = 0f });
            nextGradientButton.GradientStops.Add(new GradientStop { Color = ResourceColor("FunGreen"), Offset = 1f });

            var languageGreenLabel = new Style(typeof(Label));
            languageGreenLabel.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "AllerBold" });
            languageGreenLabel.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) });
            languageGreenLabel.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = ResourceColor("FunGreen") });
            languageGreenLabel.Setters.Add(new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center });
            languageGreenLabel.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center });

            var localResources = new ResourceDictionary();
            localResources.Add("LaguageGreenLabel", languageGreenLabel);

            IsLightDismissEnabled = false;
            SetValue(VisualElement.BackgroundProperty, new SolidColorBrush(Color.White));
            Resources.Add("NextGradientButton", nextGradientButton);
            Resources.Add(localResources);

            var layoutGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // Language selector
            LanguageToChangeLabel = new Label
            {
                FontFamily = "MontserratBold",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextTransform = TextTransform.Uppercase,
                InputTransparent = true,
                Style = languageGreenLabel,
                Text = Translate("LanguageToChange")
            };
            SetAccessibility(LanguageToChangeLabel, "LanguageToChange");

            var languageFrame = new Frame
            {
                Padding = new Thickness(8, 6),
                WidthRequest = 110,
                BorderColor = ResourceColor("FunGreen"),
                CornerRadius = 8,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                InputTransparent = true,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = LanguageToChangeLabel
            };

            var languageGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.Start,
                WidthRequest = 110,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 20, 0, 0)
            };
            Grid.SetRow(languageGrid, 0);
            Grid.SetColumn(languageGrid, 0);
            Grid.SetColumnSpan(languageGrid, 2);
            var languageTap = new TapGestureRecognizer();
            languageTap.Tapped += TapGestureRecognizer_Tapped;
            languageGrid.GestureRecognizers.Add(languageTap);
            languageGrid.Children.Add(languageFrame);
            layoutGrid.Children.Add(languageGrid);

            // Assistant image
            var assistantStack = new StackLayout
            {
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(0, -5, 0, -20),
                WidthRequest = 140,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            Grid.SetRow(assistantStack, 0);
            Grid.SetColumn(assistantStack, 0);
            Grid.SetRowSpan(assistantStack, 2);
            Grid.SetColumnSpan(assistantStack, 3);
            assistantStack.Children.Add(new Image
            {
                Source = "img_help_assistant.png",
                Aspect = Aspect.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand
            });
            layoutGrid.Children.Add(assistantStack);

            // Close button
            closeImage = new Image
            {
                Margin = new Thickness(0, 10, 10, 0),
                WidthRequest = 30,
                Source = "ic_close_black.png",
                Aspect = Aspect.AspectFit,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.End
            };
            AutomationProperties.SetIsInAccessibleTree(closeImage, true);
            Grid.SetRow(closeImage, 0);
            Grid.SetColumn(closeImage, 0);
            Grid.SetColumnSpan(closeImage, 3);
            var closeTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            closeTap.Tapped += TapGestureRecognizer_Tapped_1;
            closeImage.GestureRecognizers.Add(closeTap);
            layoutGrid.Children.Add(closeImage);

            // Title
            NeedHelp_Label = new Label
            {
                Margin = new Thickness(0, 95, 0, 0),
                Text = Translate("ModalHelp_NeedHelp"),
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                FontFamily = "AllerBold",
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.Center,
                TextColor = ResourceColor("FunGreen")
            };
            SetAccessibility(NeedHelp_Label, "ModalHelp_NeedHelp");
            Grid.SetRow(NeedHelp_Label, 0);
            Grid.SetColumn(NeedHelp_Label, 0);
            Grid.SetRowSpan(NeedHelp_Label, 2);
            Grid.SetColumnSpan(NeedHelp_Label, 3);
            layoutGrid.Children.Add(NeedHelp_Label);

            // Frequent questions
            FequentQuestions_Label = new Label
            {
                Margin = new Thickness(0, 20, 0, 0),
                FontFamily = "MontserratMedium",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = ResourceColor("CharcoalGray"),
                Text = Translate("ModalHelp_FaqTitle"),
                HorizontalOptions = LayoutOptions.Center
            };
            SetAccessibility(FequentQuestions_Label, "ModalHelp_FaqTitle");
            Grid.SetRow(FequentQuestions_Label, 2);
            Grid.SetColumn(FequentQuestions_Label, 0);
            Grid.SetColumnSpan(FequentQuestions_Label, 3);
            layoutGrid.Children.Add(FequentQuestions_Label);

            FAQFrame = new CustomFrame
            {
                HasShadow = false,
                CornerRadius = 8,
                HeightRequest = 48,
                Padding = new Thickness(25, 10, 10, 10),
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = ResourceColor("FunGreen")
            };
            Grid.SetRow(FAQFrame, 3);
            Grid.SetColumn(FAQFrame, 0);
            Grid.SetColumnSpan(FAQFrame, 3);
            var faqTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            faqTap.Tapped += FAQTapped;
            FAQFrame.GestureRecognizers.Add(faqTap);

            var faqGrid = new Grid
            {
                VerticalOptions = LayoutOptions.Center,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(35) },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent
            };
            faqGrid.Children.Add(new Image { Source = "ic_faq.png", Aspect = Aspect.AspectFit }, 0, 0);

            FAQ_Label = new Label
            {
                Margin = new Thickness(-30, 0, 0, 0),
                Text = Translate("ModalHelp_FaqButton", true),
                TextTransform = TextTransform.Uppercase,
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                FontFamily = "MontserratBold"
            };
            SetAccessibility(FAQ_Label, "ModalHelp_FaqButton");
            faqGrid.Children.Add(FAQ_Label, 1, 0);
            FAQFrame.Content = faqGrid;
            layoutGrid.Children.Add(FAQFrame);

            // Customer service
            CustomService_Label = new Label
            {
                Margin = new Thickness(0, 20, 0, 0),
                FontFamily = "MontserratMedium",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = ResourceColor("CharcoalGray"),
                VerticalOptions = LayoutOptions.End,
                Text = Translate("ModalHelp_CustomerServiceLabel"),
                HorizontalOptions = LayoutOptions.Center
            };
            SetAccessibility(CustomService_Label, "ModalHelp_CustomerServiceLabel");
            Grid.SetRow(CustomService_Label, 4);
            Grid.SetColumn(CustomService_Label, 0);
            Grid.SetColumnSpan(CustomService_Label, 3);
            layoutGrid.Children.Add(CustomService_Label);

            Hours_Label = new Label
            {
                Margin = new Thickness(0, 5, 0, 5),
                FontFamily = "MontserratMedium",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = ResourceColor("CharcoalGray80"),
                VerticalOptions = LayoutOptions.Start,
                Text = Translate("ModalHelp_HoursOfOperationLabel"),
                HorizontalOptions = LayoutOptions.Center
            };
            SetAccessibility(Hours_Label, "ModalHelp_HoursOfOperationLabel");
            Grid.SetRow(Hours_Label, 5);
            Grid.SetColumn(Hours_Label, 0);
            Grid.SetColumnSpan(Hours_Label, 3);
            layoutGrid.Children.Add(Hours_Label);

            // Contact options
            var contactGrid = new Grid { Margin = new Thickness(0) };
            Grid.SetRow(contactGrid, 6);
            Grid.SetColumn(contactGrid, 0);
            Grid.SetColumnSpan(contactGrid, 3);

            var contactStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 10
            };

            ChatFrame = CreateContactFrame("ic_chat.png", "ModalHelp_Chat", ChatTapped, out CHAT_Label);
            contactStack.Children.Add(ChatFrame);

            CallFrame = CreateContactFrame("ic_phone.png", "ModalHelp_Phone", CallTapped, out CALLUS_Label);
            contactStack.Children.Add(CallFrame);

            EmailFrame = CreateContactFrame("ic_email.png", "ModalHelp_Email", EmailTapped, out EMAILUS_Label);
            contactStack.Children.Add(EmailFrame);

            contactGrid.Children.Add(contactStack);
            layoutGrid.Children.Add(contactGrid);

            var card = new CustomFrame
            {
                HasShadow = false,
                CornerRadius = 18,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(20),
                Margin = new Thickness(0),
                BackgroundColor = Color.Transparent,
                Content = layoutGrid
            };

            Content = new ScrollView
            {
                Margin = new Thickness(0),
                Content = card
            };
        }

        /// <summary>
        /// Create a bordered contact option with an icon and a title.
        /// </summary>
        private CustomFrame CreateContactFrame(string icon, string textKey, EventHandler tapped, out Label label)
        {
            // The frame is 50 high, slightly taller than the 48 of the FAQ button, and uses a
            // border instead of a fill.
            var frame = new CustomFrame
            {
                HasShadow = false,
                BorderColor = ResourceColor("CharcoalGray"),
                HeightRequest = 50,
                Padding = new Thickness(25, 10, 10, 10),
                VerticalOptions = LayoutOptions.Center,
                CornerRadius = 8
            };
            // The tap gesture sits on the whole frame, so tapping the icon, the label or the
            // padding all fire the handler.
            var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            // The caller's handler is attached as given, so ChatTapped, CallTapped and EmailTapped
            // each belong to exactly one frame.
            tap.Tapped += tapped;
            frame.GestureRecognizers.Add(tap);

            // This uses the same two-column layout as the FAQ button's inner grid, so icons and
            // labels line up between the filled FAQ button and the bordered contact options.
            var content = new Grid
            {
                VerticalOptions = LayoutOptions.Center,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(35) },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // The icon gets a fixed 35-wide first column.
            content.Children.Add(new Image { Source = icon, Aspect = Aspect.AspectFit }, 0, 0);

            // The -30 left margin pulls the label back over the icon column, so the text centres
            // across almost the full frame width rather than only the second column.
            label = new Label
            {
                Margin = new Thickness(-30, 0, 0, 0),
                Text = Translate(textKey, true),
                TextTransform = TextTransform.Uppercase,
                VerticalOptions = LayoutOptions.Center,
                TextColor = ResourceColor("CharcoalGray"),
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                FontFamily = "MontserratBold",
                HorizontalOptions = LayoutOptions.Center
            };
            // The accessible name is built from the key without the upper-case flag, so screen
            // readers get normal casing while the visible text is upper case.
            SetAccessibility(label, textKey);
            content.Children.Add(label, 1, 0);

            // The frame is returned unattached; the caller adds it to contactStack, and the order
            // of those calls (chat, call, email) fixes the top-to-bottom order.
            frame.Content = content;
            return frame;
        }

        /// <summary>
        /// Expose a label to accessibility with its translated text.
        /// </summary>
        private static void SetAccessibility(Label label, string key)
        {
            // Name and HelpText both receive the same translated text, so each call evaluates the
            // key twice.
            AutomationProperties.SetIsInAccessibleTree(label, true);
            AutomationProperties.SetName(label, Translate(key));
            AutomationProperties.SetHelpText(label, Translate(key));
        }

        /// <summary>
        /// Get the translated text for a key.
        /// </summary>
        private static string Translate(string key, bool upper = false)
        {
            // A new extension is made per call, so one key's letter case never carries over to the
            // next lookup.
            var extension = new TranslateExtension { Text = key };
            if (upper)
            {
                // Only the returned string is upper-cased here. The label's TextTransform
                // upper-cases the text again at display.
                extension.LetterCase = LetterCase.Upper;
            }
            // ProvideValue is called without a service provider.
            return (string)((IMarkupExtension)extension).ProvideValue(null);
        }

        /// <summary>
        /// Get an application color resource.
        /// </summary>
        private static Color ResourceColor(string key)
        {
            // Requires Application.Current to exist. The cast fails if the resource under this key
            // is missing or is not a Color.
            return (Color)Application.Current.Resources[key];
        }
    }
}
